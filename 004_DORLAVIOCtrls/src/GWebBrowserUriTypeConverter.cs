using System;
using System.ComponentModel;
using System.Globalization;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Converts the text typed for GWebBrowser.Url in the designer: an address without a scheme
    /// ("www.example.com") is taken as an http address.
    /// </summary>
    internal class GWebBrowserUriTypeConverter : UriTypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            Uri uri = base.ConvertFrom(context, culture, value) as Uri;
            if (uri != null && !string.IsNullOrEmpty(uri.OriginalString) && !uri.IsAbsoluteUri)
            {
                try
                {
                    uri = new Uri("http://" + uri.OriginalString.Trim());
                }
                catch (UriFormatException)
                {
                }
            }
            return uri;
        }
    }
}
