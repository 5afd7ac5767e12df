using System.Windows;

namespace ElbeVex.Helper
{
    /// <summary>
    /// Class which calls up language file 
    /// </summary>
    class L
    {
        /// <summary>
        /// get text for tags 
        /// </summary>
        public static string G( string resource, bool isexact = false )
        {
            // Keys get the "ElbeVex." prefix unless they already contain it or isexact is set. For
            // example, "Title" is looked up as "ElbeVex.Title".
            string optional = "ElbeVex.";
            if (resource.Contains(optional))
            {
                optional = "";
            }
            if (isexact)
            {
                optional = "";
            }

                // Needs Application.Current. A missing or non-string resource returns the key as
                // passed, without any prefix.
                string text = Application.Current.TryFindResource(optional + resource) as string;
                if (text != null) {
                    return text;
                }
                return resource;
            
            
        }
    }
}
