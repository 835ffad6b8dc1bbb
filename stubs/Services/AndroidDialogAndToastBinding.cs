// Stand-in for the native Android dialog and toast plugin (SampleClassLibrary): dialogs and toasts are logged; no button is ever pressed.
using System;
using UnityEngine;

namespace SampleClassLibrary
{
    public class AndroidDialogAndToastBinding : MonoBehaviour
    {
        // A pressed button would raise its event with the dialog's tag; no button is pressed here.
#pragma warning disable CS0067
        public static event Action<string> pressedPositiveEvent;
        public static event Action<string> pressedNeutralEvent;
        public static event Action<string> pressedNegativeEvent;
#pragma warning restore CS0067

        public void toastLong(string text)
        {
            Debug.Log("Toast: " + text);
        }

        public void dialogBoxWithTwoButtons(string title, string message, string positiveButton, string negativeButton, string extra, string tag)
        {
            Debug.Log("Dialog [" + tag + "]: " + title + " | " + message + " | " + positiveButton + " / " + negativeButton);
        }

        public void dialogBoxWithOneButton(string title, string message, string button, string extra, string tag)
        {
            Debug.Log("Dialog [" + tag + "]: " + title + " | " + message + " | " + button);
        }
    }
}
