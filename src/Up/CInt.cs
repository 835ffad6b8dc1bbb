/*
 * Stores an int bitwise-complemented and XORed with a fixed string's hash, together with the MD5
 * text of its plain bytes. A read that finds the two no longer agree logs an error and returns -1.
 * A CInt that was never assigned reads as 0.
 */
using System;
using System.Text;
using UnityEngine;

namespace Talmeria.Up
{
    public struct CInt
    {
        int m_value;
        string m_md5;

        public int Value
        {
            get
            {
                if (m_md5 == null)
                    return 0;

                int value = m_value;
                value = value ^ "@P$%M!L^*S".GetHashCode();
                value = ~value;
                byte[] data = BitConverter.GetBytes(value);

                string curMd5 = SecurityManager.Instance.GetMd5Hash(data);
                if (curMd5.Equals(m_md5))
                    return value;

                Debug.LogError("== Memory Hacking ==");
                return -1;
            }
            set
            {
                byte[] data = BitConverter.GetBytes(value);
                m_md5 = SecurityManager.Instance.GetMd5Hash(data);
                m_value = ~value;
                m_value = m_value ^ "@P$%M!L^*S".GetHashCode();
            }
        }
    }
}
