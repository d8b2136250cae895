/*
 * Checks whether a newer release of a program exists by reading an XML document at the given url.
 * The constructor stores the current three-part version. ExistujeNováVerze finds the Program
 * element whose Name matches the code designation and compares the two versions. When the listed
 * version is newer, it records that version and its download url in NováVerze and UrlNovéVerze,
 * which stay null until then.
 */
using System;
using System.Xml;

namespace Projekt.Třídy
{
    class Program
    {

        private byte[] verze;
        private byte[] nováVerze;
        private string url;
        private string urlNovéVerze;
        private string kódovéOznačení;

        /// <summary>
        /// Requires exactly three version parts, because the comparison reads indexes 0 to 2.
        /// </summary>
        public Program(string kódovéOznačení, byte[] verze, string url)
        {
            if (verze.Length != 3)
            {
                throw new ArgumentException("Verze může mít maximálně 3 části.");
            }
            this.kódovéOznačení = kódovéOznačení;
            this.verze = verze;
            this.url = url;
            nováVerze = null;
            urlNovéVerze = null;
        }

        public bool ExistujeNováVerze()
        {
            byte[] verzeSouboru = new byte[3];
            string urlSouboru = String.Empty;
            string nováVerzeString = String.Empty;
            string verzeString = String.Empty;

            using (XmlReader xmlReader = XmlReader.Create(url))
            {
                var programFound = false;

                // Stops at the first Program element with a matching Name. byte.Parse throws if
                // v1, v2 or v3 is missing or outside 0 to 255.
                while (xmlReader.ReadToFollowing("Program"))
                {
                    if (xmlReader.GetAttribute("Name") == kódovéOznačení)
                    {
                        verzeSouboru[0] = byte.Parse(xmlReader.GetAttribute("v1"));
                        verzeSouboru[1] = byte.Parse(xmlReader.GetAttribute("v2"));
                        verzeSouboru[2] = byte.Parse(xmlReader.GetAttribute("v3"));
                        urlSouboru = xmlReader.GetAttribute("url");
                        // Each part is zero-padded to three digits and the parts are joined, so
                        // the integers compare like the versions. For example, 1.2.10 gives
                        // 1002010 and 1.3.0 gives 1003000, so 1.3.0 is newer. The largest value,
                        // 255.255.255, still fits in an Int32.
                        nováVerzeString = verzeSouboru[0].ToString("D3") + verzeSouboru[1].ToString("D3") + verzeSouboru[2].ToString("D3");
                        verzeString = verze[0].ToString("D3") + verze[1].ToString("D3") + verze[2].ToString("D3");
                        programFound = true;
                        break;
                    }
                }

                if (!programFound)
                {
                    throw new FormatException("Soubor pro zjištění verze aplikace nemá správný formát.");
                }

            }
            
            // A newer version whose url attribute is blank is reported as no update.
            if (!String.IsNullOrWhiteSpace(urlSouboru) && Int32.Parse(nováVerzeString) > Int32.Parse(verzeString))
            {
                nováVerze = verzeSouboru;
                urlNovéVerze = urlSouboru;
                return true;
            }
            return false;
        }

        public byte[] Verze
        {
            get
            {
                return verze;
            }
        }

        public byte[] NováVerze
        {
            get
            {
                return nováVerze;
            }
        }

        public string Url
        {
            get
            {
                return url;
            }
        }

        public string UrlNovéVerze
        {
            get
            {
                return urlNovéVerze;
            }
        }

    }

}
