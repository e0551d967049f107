/*
 * Loads a byte table once, in the static constructor, from an embedded resource whose name is
 * stored Base64-encoded, passing the stream through MenuSite.SearchAction. SelectAssistant then
 * reads length-prefixed UTF-16 strings from that table by offset, as BoundingBox.ToString does for
 * its format string.
 */
using System;
using System.Text;
using System.Reflection;
using System.IO;

namespace Mivoza.Pdf.Render.Pcl
{
    internal class ProcessInvoker
    {
        static ProcessInvoker()
        {
            if (resources == null)
            {
                string resourceName;
                byte[] encodedBytes;
                resourceName = @"WGZpbml1bS5QZGYuUmVuZGVyLlBjbCQ=";                
                encodedBytes = Convert.FromBase64String(resourceName);
                resourceName = Encoding.UTF8.GetString(encodedBytes, 0, encodedBytes.Length);
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                resources = MenuSite.SearchAction(97, stream);
            }
        }

        internal static byte[] resources;

       

        /// <summary>
        /// The top bits of the first byte pick the prefix size. A top bit of 0 means one byte
        /// (length 0..127), 10 means two bytes holding 14 bits, and 11 means four bytes holding 30
        /// bits; for example, the bytes 0x81 0x02 give 258. The length counts bytes, not
        /// characters.
        /// </summary>
        internal static string SelectAssistant(int index)
        {
            int stringLength = 0;
            if ((resources[index] & 0x80) == 0)
            {
                stringLength = resources[index];
                index++;
            }
            else
            {
                if ((resources[index] & 0x40) == 0)
                {
                    stringLength = (resources[index] & ~0x80) << 8;
                    stringLength |= resources[index + 1];
                    index += 2;
                }
                else
                {
                    stringLength = (resources[index] & ~0xC0) << 24;
                    stringLength |= (resources[index + 1]) << 16;
                    stringLength |= (resources[index + 2]) << 8;
                    stringLength |= (resources[index + 3]);
                    index += 4;
                }
            }

            if (stringLength < 1)
            {
                return string.Empty;
            }

            string resultFromUnicode = Encoding.Unicode.GetString(resources, index, stringLength);
            return resultFromUnicode;
        }

        

       
    }
}
