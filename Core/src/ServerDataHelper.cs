/*
 * Turns an HTML fragment into plain text. Anchors are rewritten first, so each link's text keeps
 * its URL in parentheses. Then whitespace between tags is collapsed, line-break tags become
 * newlines, remaining tags are dropped and entities are decoded last.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;

namespace Core
{
    internal static class ServerDataHelper
    {
        internal static string StripHtmlFromString(string htmlString)
        {
            if (string.IsNullOrEmpty(htmlString)) return htmlString;

            Regex nextLineRx = new Regex(@"<(br|BR)\s{0,1}\/{0,1}>", RegexOptions.Multiline);
            // The end-of-line alternative with Multiline also strips a tag left unclosed at the
            // end of a line.
            Regex htmlRx = new Regex(@"<[^>]*(>|$)", RegexOptions.Multiline);
            Regex htmlSpaceRx = new Regex(@">\s+<", RegexOptions.Multiline);

            string res = htmlString;

            // Replace links tags
            res = ProcessAnchors(res);

            // Remove extra space between tags
            res = htmlSpaceRx.Replace(res, "><");

            // Decode HTML break lines
            res = nextLineRx.Replace(res, Environment.NewLine);

            // Remove html tags
            res = htmlRx.Replace(res, string.Empty);

            // Decode html specific characters after the tags are gone, so an encoded '<' stays text
            res = WebUtility.HtmlDecode(res);

            return res;
        }

        static string ProcessAnchors(string text)
        {
            StringBuilder sb = new StringBuilder();
            // Splitting on the anchor prefix removes it from the text, and empty chunks are
            // dropped.
            foreach (string each in text.Split(new string[] { "<a href=\"" }, StringSplitOptions.RemoveEmptyEntries))
            {
                sb.Append(ProcessLink(each));
            }
            return sb.ToString();
        }


        static string ProcessLink(string chunk)
        {
            if (!chunk.Contains("</a>") || !chunk.Contains("\""))
                return chunk;

            var url = chunk.Substring(0, chunk.IndexOf("\""));
            // Searching for '>' from the URL's length skips the quote, so chunk x.html">Docs</a>
            // more yields Docs(x.html) more.
            var body = chunk.Substring(chunk.IndexOf(">", url.Length) + ">".Length).Replace("</a>", string.Format("({0})", url));
            return body;
        }
    }
}
