/*
 * Provides one lazily created shared object that holds two 16-byte arrays and exposes two methods,
 * each taking an XmlElement and returning nothing.
 */
#region Using StateMents
using System.Xml;

using System.IO.IsolatedStorage;

using System.Security.Cryptography;
using System.Security.Policy;


#endregion

namespace BRABEDOR.Framework
{
    public class XMLEncrypt
    {
        #region Protected Variables
        /// <summary>
        /// Set by the first read of Instance and reused after that.
        /// </summary>
        private static XMLEncrypt mInstance;
        byte[] mRSAKey = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        byte[] mIV = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        #endregion

        #region Singleton Properties
        /// <summary>
        /// Creates the object on first access, and each later access returns the same one; the
        /// private constructor leaves this as the only way to get it.
        /// </summary>
        public static XMLEncrypt Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new XMLEncrypt();
                }

                return mInstance;
            }
        }
        #endregion

        #region Singleton Constructor
        /// <summary>
        /// Singleton Constructor
        /// </summary>
        private XMLEncrypt()
        {
           
        }
        #endregion

        #region Public Methods
        public void EncryptXmlElement(XmlElement xmlElement)
        {
        }

        public void DecryptXmlElement(XmlElement xmlElement)
        {
        }
        #endregion
    }
}
