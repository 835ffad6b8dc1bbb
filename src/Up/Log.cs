/*
 * Sends error messages to Unity's console at error level through Debug.LogError.
 */
using UnityEngine;

namespace Talmeria.Up
{
    public static class Log
    {
        public static void Error(string message)
        {
            Debug.LogError(message);
        }
    }
}
