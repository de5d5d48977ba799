/*
 * Collects text into a StringBuilder unless the given log was muted when the builder was made. A
 * mute change after construction has no effect, and a muted builder's ToString returns an empty
 * string. The + operator appends in place and returns the same builder, so b += "x" acts like
 * Append.
 */
using System.Text;

namespace Platform.Log
{
    public class StringBuilderMuted
    {
        private readonly bool _logMuted;
        private readonly StringBuilder _builder;

        public StringBuilderMuted(ILog log)
        {
            _logMuted = log.mute;
            _builder = new StringBuilder();
        }

        public void Append(string value)
        {
            if (_logMuted) return;

            _builder.Append(value);
        }

        public void AppendLine(string value)
        {
            if (_logMuted) return;

            _builder.AppendLine(value);
        }

        public override string ToString()
        {
            return _builder.ToString();
        }

        public static StringBuilderMuted operator + (StringBuilderMuted builder, string value)
        {
            builder.Append(value);
            return builder;
        }
    }
}
