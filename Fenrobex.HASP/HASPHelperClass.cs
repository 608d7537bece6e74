using Aladdin.HASP;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Fenrobex.HASP
{
    /// <summary>
    /// Each call logs in to the default feature with the vendor code, does one task, and logs out.
    /// LastStatus holds the status of the last dongle call.
    /// </summary>
    public class HASPHelperClass
    {
        private string vendorCode;

        private Dictionary<string, string> suppConfig;

        public HaspStatus LastStatus { get; private set; }

        private HASPHelperClass()
        {
            //Do not use empty constructor.
        }

        public HASPHelperClass(string _vendorCode)
        {
            vendorCode = _vendorCode;
        }

        /// <summary>
        /// Returns true only when both login and logout with the vendor code succeed.
        /// </summary>
        public bool CheckHLKey()
        {
            Hasp tmp = new Hasp(HaspFeature.Default);
            LastStatus = tmp.Login(vendorCode);
            if (LastStatus != HaspStatus.StatusOk)
                return false;

            LastStatus = tmp.Logout();
            if (LastStatus != HaspStatus.StatusOk)
                return false;

            return true;
        }

        /// <summary>
        /// Write an Array of bytes in to HL Key in specific file.
        /// </summary>
        /// <param name="fileID">File ID number on key, see ProductDevelopmentNotation-file on PreproToolBox_supp()</param>
        /// <param name="bufferToWrite">Bytes to write to key</param>
        /// <returns>True if succes, false if not</returns>
        public bool WriteBytesToKey(int fileID, byte[] bufferToWrite)
        {
            Hasp tmp = new Hasp(HaspFeature.Default);

            LastStatus = tmp.Login(vendorCode);
            if (LastStatus != HaspStatus.StatusOk)
                return false;

            HaspFile f = tmp.GetFile(fileID);
            byte[] buffer = new byte[bufferToWrite.Length + 2];

            // The file holds a two-byte length prefix followed by the data, so reads can skip
            // trailing bytes left from an earlier, longer write. For example, 5 bytes are stored
            // as 7: the prefix 5, then the data. Lengths above 32767 do not fit the short prefix.
            BitConverter.GetBytes((short)bufferToWrite.Length).CopyTo(buffer, 0);
            bufferToWrite.CopyTo(buffer, 2);

            LastStatus = f.Write(buffer, 0, buffer.Length);
            if (LastStatus != HaspStatus.StatusOk)
                return false;

            // The logout status is not stored, so LastStatus still holds the write status. The
            // early returns above skip the logout.
            tmp.Logout();
            return true;
        }

        /// <summary>
        /// Read an Array of bytes from HL Key in specific file.
        /// </summary>
        /// <param name="fileID">File ID number on key, see ProductDevelopmentNotation-file on PreproToolBox_supp()</param>
        /// <param name="outBuffer">Out. Bytes readed</param>
        /// <returns>True if succes, false if not</returns>
        public bool ReadBytesFromKey(int fileID, out byte[] outBuffer)
        {
            Hasp tmp = new Hasp(HaspFeature.Default);
            outBuffer = null;
            LastStatus = tmp.Login(vendorCode);
            if (LastStatus != HaspStatus.StatusOk)
                return false;

            HaspFile f = tmp.GetFile(fileID);
            int size = 0;
            LastStatus = f.FileSize(ref size);

            if (LastStatus != HaspStatus.StatusOk)
                return false;

            byte[] inBuffer = new byte[size];

            LastStatus = f.Read(inBuffer, 0, size);
            if (LastStatus != HaspStatus.StatusOk)
                return false;

            // Logout happens only after a successful read. The early returns above skip it.
            tmp.Logout();

            // Read bytes to array from inBuffer

            Int16 useFileSize = BitConverter.ToInt16(inBuffer, 0);
            if (useFileSize == 0 || useFileSize > size)
            {
                // Error in writing
                outBuffer = null;
                return true;
            }
            // Payload is the two-byte length prefix written by WriteBytesToKey, then that many
            // bytes. A prefix of 0, or one larger than the file size, gives a null buffer but
            // still returns true. The prefix is read in machine byte order, which matches how it
            // is written.
            outBuffer = inBuffer.Skip(2).Take(useFileSize).ToArray();

            return true;
        }

        /// <summary>
        /// Writes a string in to HL Key in specific file.
        /// </summary>
        /// <param name="fileID">File ID number on key, see ProductDevelopmentNotation-file on PreproToolBox_supp()</param>
        /// <param name="text">String of text to write on to HL Key</param>
        /// <returns></returns>
        public bool WriteStringToKey(int fileID, string text)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(text);
            return WriteBytesToKey(fileID, buffer);

        }

        /// <summary>
        /// Read a string from HL Key in specific file.
        /// </summary>
        /// <param name="fileID">File ID number on key, see ProductDevelopmentNotation-file on PreproToolBox_supp()</param>
        /// <param name="resultString">Out. Read string</param>
        /// <returns></returns>
        public bool ReadStringFromKey(int fileID, out string resultString)
        {
            resultString = null;
            byte[] resultBytes;
            if (!ReadBytesFromKey(fileID, out resultBytes))
                return false; // Errors happened in reading.

            if (resultBytes == null || resultBytes.Length == 0)
            {
                // Empty string
                resultString = null;
                // No data and an empty payload both give a null string with a true result.
                return true;
            }

            resultString = Encoding.UTF8.GetString(resultBytes);
            return true;
        }

        /// <summary>
        /// Returns the length of the file stored in bytes.
        /// </summary>
        /// <param name="fileID">File ID number on key, see ProductDevelopmentNotation-file on PreproToolBox_supp()</param>
        /// <param name="fileSize">The size of the file stored. -1 if error.</param>
        /// <returns>True if succes, false if not</returns>
        public bool GetFileSize(int fileID, out int fileSize)
        {
            // The result stays -1 if login fails.
            fileSize = -1;
            Hasp tmp = new Hasp(HaspFeature.Default);
            LastStatus = tmp.Login(vendorCode);

            if (LastStatus != HaspStatus.StatusOk)
                return false;

            HaspFile f = tmp.GetFile(fileID);
            LastStatus = f.FileSize(ref fileSize);

            if (LastStatus != HaspStatus.StatusOk)
            {
                fileSize = -1;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get/set supplement config value.
        /// </summary>
        /// <param name="key">Config key that to be fetched / set.</param>
        public string this[string key]
        {
            get
            {
                // The store is loaded on first access, and the dictionary is cached after that.
                if (suppConfig == null)
                    readSuppConfig();

                if (suppConfig == null)
                    return null;

                if (suppConfig.ContainsKey(key))
                    return suppConfig[key];

                return null;
            }

            set
            {
                if (suppConfig == null)
                    readSuppConfig();

                // This return is not reached after readSuppConfig, because readSuppConfig always
                // assigns a dictionary.
                if (suppConfig == null)
                    return;

                // Setting a key to null removes it. Removing a key that is not present does
                // nothing.
                if (value == null)
                {
                    suppConfig.Remove(key);
                }
                else
                {
                    suppConfig[key] = value;
                }

                // Every set rewrites the whole store to file 10 and ignores the write result, so
                // the cached dictionary can differ from the key after a failed write.
                WriteStringToKey(10, DictionaryToXML(suppConfig));
            }
        }

        private void readSuppConfig()
        {

            string value;
            if (!ReadStringFromKey(10, out value))
                suppConfig = new Dictionary<string, string>();

            if (value == null)
            {
                suppConfig = new Dictionary<string, string>();
                WriteStringToKey(10, DictionaryToXML(suppConfig));
            }

            // This runs on every path, so it replaces the empty dictionaries made above. When the
            // read fails, value is null and the result is an empty dictionary.
            suppConfig = XMLToDictionary(value);
        }

        private Dictionary<string, string> XMLToDictionary(string inStr)
        {
            var retVal = new Dictionary<string, string>();

            if (String.IsNullOrEmpty(inStr))
                return retVal; //EMPTY DICT

            var xElement = XElement.Parse(inStr);

            // Only Key elements under a ConfigValues element are read. A repeated Name attribute
            // makes Add throw.
            xElement
                .Descendants()
                .Where(a => a.Name == "ConfigValues")
            .Descendants()
                .Where(a => a.Name == "Key")
            .ToList()
            .ForEach(a => retVal.Add((String)a.Attribute("Name"), (String)a.Attribute("Value")));

            return retVal; //NOT EMPTY
        }

        private String DictionaryToXML(Dictionary<string, string> d)
        {
            var xRoot =
                new XElement("CutLogConfig",
                    new XElement("ConfigValues"));

            // A null value cannot be stored through the indexer, so the Value attribute is always
            // set.
            foreach (var Con in d)
            {
                xRoot
               .Descendants()
               .Where(a => a.Name == "ConfigValues")
               .First()
               .Add(new XElement("Key",
                             new XAttribute("Name", Con.Key),
                             new XAttribute("Value", Con.Value)));
            }

            return xRoot.ToString();
        }
    }
}
