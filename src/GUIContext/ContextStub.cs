/*
 * Implements IGuiContext with fixed answers so plugins can be exercised without a real host. Every
 * Encrypt and Decrypt overload returns its input unchanged, IsCryptoAvailable is false, and
 * IsEncrypted always reports false.
 */
using BelveNex.Plugins;
using System.Windows;
using System.Windows.Forms;

namespace BelveNex.Recorder.Core.GUIContext
{
    /// <summary>
    /// Quick stub for testing IGuiContext plugins.
    /// </summary>
    public class ContextStub : BelveNex.Plugins.IGuiContext
    {
        public string ApplicationDataPath => @"C:\";

        public string Decrypt(string encrypted)
        {
            return encrypted;
        }

        public string Decrypt(string encrypted, string passphrase)
        {
            return encrypted;
        }

        public string Encrypt(string decrypted)
        {
            return decrypted;
        }

        public string Encrypt(string decrypted, string passphrase)
        {
             return decrypted;
        }

        /// <summary>
        /// Info is the only settable state, and nothing in the stub reads it.
        /// </summary>
        public BelveNex.Plugins.ActivityInfo Info { get; set; }



        public bool IsCryptoAvailable => false;

        public bool IsEncrypted(string str, string passphrase)
        {
            return false;
        }

        public bool IsEncrypted(string str)
        {
            return false;
        }
        public string EditBasic(string initialScript)
        {
            // Shows a modal box and then returns null, so a caller gets no edited script back.
            System.Windows.MessageBox.Show("You are now editing BASIC!");
            return null;
        }
        public string GetManagedTaskId(string taskName)
        {
            // Derives the id by adding a suffix: "Login" gives "Login_id".
            return taskName + "_id";
        }
        public string EncryptByMetaGuid(string decrypted)
        {
            return decrypted;
        }

        public string DecryptByMetaGuid(string encrypted)
        {
            return encrypted;
        }
    }
}
