using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ElbeVex.CountryHandling
{
    /// <summary>
    /// Country names by language, read from the table countries.csv embedded in the assembly: a
    /// header "code;language..." and one row a country code.
    /// </summary>
    public class Countries
    {
        private static readonly Dictionary<string, Dictionary<string, string>> names = new Dictionary<string, Dictionary<string, string>>();
        private static BitmapSource blankFlag;

        public Countries(Assembly assembly)
        {
            using (var reader = new StreamReader(assembly.GetManifestResourceStream("ElbeVex.CountryHandling.countries.csv")))
            {
                string[] header = reader.ReadLine().Trim().Split(';');
                for (int i = 1; i < header.Length; i++)
                    names[header[i]] = new Dictionary<string, string>();
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] cells = line.Trim().Split(';');
                    for (int i = 1; i < cells.Length && i < header.Length; i++)
                        names[header[i]][cells[0]] = cells[i];
                }
            }
        }

        /// <summary>The country's name in the language, null when either is unknown.</summary>
        public static string GetCountryName(string code, string languageName)
        {
            if (code != null && languageName != null && names.TryGetValue(languageName, out var byCode) && byCode.TryGetValue(code.ToLower(), out string name))
                return name;
            return null;
        }

        /// <summary>The flag of a country code or a language name, null when it is unknown.</summary>
        public static ImageSource GetLanguageFlag(string codeOrLanguage)
        {
            string key = (codeOrLanguage ?? "").ToLower();
            if (!names.ContainsKey(key) && !names.Values.Any(byCode => byCode.ContainsKey(key)))
                return null;
            if (blankFlag == null)
            {
                byte[] white = new byte[16 * 11 * 4];
                Array.Fill(white, (byte)255);
                blankFlag = BitmapSource.Create(16, 11, 96, 96, PixelFormats.Bgra32, null, white, 16 * 4);
                blankFlag.Freeze();
            }
            return blankFlag;
        }
    }
}
