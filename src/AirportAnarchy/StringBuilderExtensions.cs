using System.Globalization;
using System.Text;

namespace StringLeakTest
{
    public static class StringBuilderExtensions
    {
        /// <summary>
        /// Appends the formatted text to the builder, so that callers can reuse one builder.
        /// </summary>
        public static StringBuilder ConcatFormat(this StringBuilder theBuilder, string theFormat, params object[] theArgs)
        {
            return theBuilder.AppendFormat(CultureInfo.InvariantCulture, theFormat, theArgs);
        }
    }
}
