using System;
using System.Net;
using System.Text;

namespace LorreLio.Emails.Templates
{
    /// <summary>
    /// Base of the preprocessed Razor templates: Execute writes the page through WriteLiteral
    /// (markup, as is) and Write (values, HTML-encoded); GenerateString returns the result.
    /// </summary>
    public abstract class ReportEmailBase
    {
        StringBuilder builder;

        public abstract void Execute();

        protected void WriteLiteral(string textToAppend)
        {
            builder.Append(textToAppend);
        }

        protected void Write(object value)
        {
            if (value != null)
                builder.Append(WebUtility.HtmlEncode(value.ToString()));
        }

        /// <summary>
        /// Each value is (prefix, value, isLiteral); literal values are written unencoded.
        /// </summary>
        protected void WriteAttribute(string name, string prefix, string suffix, params Tuple<string, object, bool>[] values)
        {
            WriteLiteral(prefix);
            foreach (var value in values)
            {
                WriteLiteral(value.Item1);
                if (value.Item3)
                    WriteLiteral(value.Item2?.ToString());
                else
                    Write(value.Item2);
            }
            WriteLiteral(suffix);
        }

        public string GenerateString()
        {
            builder = new StringBuilder();
            Execute();
            return builder.ToString();
        }
    }
}
