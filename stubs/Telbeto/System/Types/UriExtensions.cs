/*
 * Stand-in for the maker's Telbeto.System.Types library: turns a string into a relative or
 * absolute Uri, and adds the public properties of an object to a Uri as query values.
 */
using System;
using System.Linq;

namespace Telbeto.System.Types
{
    public static class UriExtensions
    {
        public static Uri ToUri(this string uri) => new Uri(uri, UriKind.RelativeOrAbsolute);

        public static Uri AddQuery(this Uri uri, object query)
        {
            var pairs = query.GetType().GetProperties()
                .Select(p => (p.Name, Value: p.GetValue(query)))
                .Where(p => p.Value != null)
                .Select(p => Uri.EscapeDataString(p.Name) + "=" + Uri.EscapeDataString(p.Value.ToString()))
                .ToList();
            if (pairs.Count == 0)
                return uri;

            var text = uri.OriginalString;
            return new Uri(text + (text.Contains('?') ? "&" : "?") + string.Join("&", pairs), uri.IsAbsoluteUri ? UriKind.Absolute : UriKind.Relative);
        }
    }
}
