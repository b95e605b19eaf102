using System;
using System.Text;
using System.IO;

namespace Draridex.Mobile.HelperMethods
{
    public static class String
    {
        /// <summary>
        /// Returns two strings: [0] is the text between the first strBegin and the next strEnd, and
        /// [1] is what follows that strEnd. For example, "a&lt;b&gt;c" with "&lt;" and "&gt;" gives
        /// ["b", "c"]. If strBegin is absent, [1] is the whole source. If strEnd is absent after
        /// it, both are empty.
        /// </summary>
        public static string[] GetStringInBetween(string strBegin, string strEnd, string strSource, bool includeBegin, bool includeEnd)
        {
            string[] result = { "", "" };
            int iIndexOfBegin = strSource.IndexOf(strBegin);
            if (iIndexOfBegin != -1)
            {
                // include the Begin string if desired
                if (includeBegin)
                    iIndexOfBegin -= strBegin.Length;
                // Stepping back by strBegin.Length above makes this cut start at strBegin itself,
                // keeping it in the result.
                strSource = strSource.Substring(iIndexOfBegin + strBegin.Length);
                int iEnd = strSource.IndexOf(strEnd);
                if (iEnd != -1)
                {
                    // The rest starts after strEnd, whether or not strEnd is included
                    int iRest = iEnd + strEnd.Length;
                    // include the End string if desired
                    if (includeEnd)
                        iEnd += strEnd.Length;
                    result[0] = strSource.Substring(0, iEnd);
                    // advance beyond this segment
                    if (iRest < strSource.Length)
                        result[1] = strSource.Substring(iRest);
                }
            }
            else
                // stay where we are
                result[1] = strSource;
            return result;
        }

        /// <summary>
        /// Encode a string to its BASE64 representation.
        /// </summary>
        public static string EncodeToBase64(string data)
        {
            byte[] encData_byte = System.Text.Encoding.UTF8.GetBytes(data);
            string encodedData = Convert.ToBase64String(encData_byte, 0, encData_byte.Length);
            return encodedData;
        } // EncodeToBase64
        /// <summary>
        /// Decode a BASE64 string to its plain text representation.
        /// </summary>
        public static string DecodeFromBase64(string data)
        {
            byte[] b = Convert.FromBase64String(data);
            string decodedData = System.Text.Encoding.UTF8.GetString(b, 0, b.Length);
            return decodedData;
        } // DecodeFromBase64

        /// <summary>
        /// Accepts only digit characters, so a sign or a space gives false. Length is not checked,
        /// so "99999999999" is true even though it does not fit in an int.
        /// </summary>
        public static bool IsInteger(string value)
        {
            if (value == null || value.Length == 0)
                return false;                

            foreach (char c in value)
                if (!char.IsDigit(c))
                    return false;    

            return true;                 
        }
    }

    public static class Files
    {
        /// <summary>
        /// Reads the specified file and returns the content as a string.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public static string ReadTextFile (string fileName)
        {
            // Any failure, such as a missing or unreadable file, returns "", which cannot be told
            // apart from an empty file.
            TextReader rd = null;
            string fileContent = "";
            try
            {
                // Open this file read-only
                rd = new StreamReader(fileName);
                // Read the contents of the file into a string
                fileContent = rd.ReadToEnd();
            }
            catch
            {
            }
            finally
            {
                // Close the Reader
                if (rd != null)
                {
                    rd.Close();
                }
            }
            return fileContent;

        }

        public static byte[] ReadToEnd(string filename)
        {
            return ReadToEnd(filename, -1);
        }

        public static byte[] ReadToEnd(string filename, int initialLength)
        {
            // A missing file gives an empty array rather than an exception. Other I/O errors still
            // propagate.
            if (!File.Exists(filename)) return new byte[0];

            if (initialLength < 1) initialLength = 32768; // 32KB

            FileStream fs = null;
            try
            {
                fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                fs.Position = 0;
                return ReadToEnd(fs, initialLength);
            }
            finally
            {
                if (fs != null) fs.Close();
            }
        }

        /// <summary>
        /// Reads the current stream to its end and returns the data as an array of bytes.
        /// </summary>
        public static byte[] ReadToEnd(System.IO.Stream stream, int initialLength)
        {
            if (initialLength < 1) initialLength = 32768; // 32KB

            byte[] buffer = new byte[initialLength];
            int read = 0;

            int chunk;
            // Read may return fewer bytes than asked, so keep reading until it returns 0. For
            // example, a 40000-byte stream with the default 32768 buffer fills the buffer, grows
            // it to 65536, reads the last 7232 bytes, then trims the result to 40000.
            while ((chunk = stream.Read(buffer, read, buffer.Length - read)) > 0)
            {
                read += chunk;

                // If we've reached the end of our buffer, check to see if there's
                // any more information
                if (read == buffer.Length)
                {

                    // Probe one byte once the buffer is full, so a stream that ends exactly at
                    // capacity returns without doubling the buffer.
                    int nextByte = stream.ReadByte();

                    // End of stream? If so, we're done
                    if (nextByte == -1)
                        return buffer;

                    // Nope. Resize the buffer, put in the byte we've just read,
                    // and continue
                    byte[] newBuffer = new byte[buffer.Length * 2];
                    Array.Copy(buffer, newBuffer, buffer.Length);
                    newBuffer[read] = (byte)nextByte;
                    buffer = newBuffer;
                    read++;
                }
            }
            // Buffer is now too big. Shrink it.
            byte[] ret = new byte[read];
            Array.Copy(buffer, ret, read);

            return ret;
        }

        public static bool SaveBinaryDataToFile(byte[] data, string filename)
        {
            BinaryWriter bw = null;
            FileStream fs = null;
            try
            {
                // FileMode.Create truncates an existing file. Failures propagate, so this returns
                // true or throws and never returns false.
                fs = new FileStream(filename, FileMode.Create);
                bw = new BinaryWriter(fs);
                bw.Write(data);
                bw.Flush();
                return true;
            }
            finally
            {
                // Closing the writer also closes fs. The second Close on an already closed stream
                // does nothing.
                if (bw != null)
                {
                    bw.Close();
                }
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }
    }
}
