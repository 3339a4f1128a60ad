using System;
using System.Text.RegularExpressions;

namespace Utils
{
    public static class RtfHelper
    {
        #region RTF commands

        internal enum State
        {
            Unknown = 0,
            Text = 1,
            Tag = 2
        }

        #endregion

        #region PUBLIC METHODS

        /// <summary> Removes any RTF tags/tagpairs from a string. </summary>
        /// <param name="rtf">Original string.</param>
        /// <returns>Processed string.</returns>
        public static string StripRtfToPlainText(string rtf)
        {
            // "\line" becomes a line break, its delimiting space dropped with it; an escaped
            // backslash is matched first and kept, so "\\line" stays a backslash and text.
            rtf = Regex.Replace(rtf, @"\\\\|\\line ?", m => m.Value == @"\\" ? m.Value : "\r\n");

            int i = 0; // pointer
            string plainText = string.Empty;
            State currentState = State.Text;

            // Small state machine: Text copies characters, and a backslash switches to Tag until
            // the control word ends.
            while (i < rtf.Length)
            {
                switch (currentState)
                {
                    case State.Text:
                        // Braces are dropped; group structure is not kept.
                        if (rtf[i] != '{' && rtf[i] != '}')
                        {
                            // An escaped backslash "\\" yields one literal backslash and skips the
                            // second character.
                            if (rtf[i] == '\\' && i < rtf.Length - 1 && rtf[i + 1] == '\\')
                            {
                                ++i;
                                plainText += rtf[i];
                            }
                            else if (rtf[i] == '\\')
                            {
                                currentState = State.Tag;
                            }
                            else
                            {
                                plainText += rtf[i];
                            }
                        }
                        break;

                    case State.Tag:
                        // Letters, digits and '-' form the control word and its numeric parameter.
                        if (!char.IsLetter(rtf[i]) && !char.IsDigit(rtf[i]) && rtf[i] != '-')
                        {
                            // The delimiter after a control word is consumed, not copied, whether
                            // it is ';', a space, or any other non-backslash character.
                            if (rtf[i] == ';' || rtf[i] == ' ')
                            {
                                currentState = State.Text;
                            }
                            else if (rtf[i] != '\\')
                            {
                                currentState = State.Text;
                            }
                        }
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }

                ++i;
            }

            return plainText;
        }

        /// <summary>
        /// Adds an RTF header with a color table (index 0 is the default, then two custom colors)
        /// and font size 18 half-points, that is 9 pt.
        /// </summary>
        public static string WrapTextToRtf(string textWithRtfFormattingTags)
        {
            return @"{\rtf1{\colortbl;" + @"\red80\green0\blue0;" + @"\red120\green80\blue0;" +
                @"}\fs18 " + textWithRtfFormattingTags + @"}";
        }

        /// <summary>
        /// Escapes text for use inside RTF; null gives an empty string.
        /// </summary>
        public static string FormatPath(string plainText)
        {
            if (plainText == null)
            {
                return string.Empty;
            }

            // Newlines become a placeholder so that backslash escaping does not touch the \line
            // tags added at the end; a backslash and a letter, as in a path, stay as they are.
            plainText = plainText.Replace("\r\n", "[NL]");
            plainText = plainText.Replace("\r", "[NL]");
            plainText = plainText.Replace("\n", "[NL]");
            // Each backslash is doubled so that StripRtfToPlainText reads it back as a single
            // literal one.
            plainText = plainText.Replace(@"\", @"\\");
            return plainText.Replace("[NL]", @"\line ");
        }

        #endregion
    }
}
