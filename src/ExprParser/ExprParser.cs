/*
 * Splits a script line into words on a separator, keeping quoted text and parenthesised groups
 * whole so that expressions containing spaces stay in one word.
 */
using System.Collections.Generic;

namespace ExprParser
{
    public static class ExprParser
    {
        ///<summary> Делит s по sep не больше чем на count частей (-1: без ограничения), не разделяя "..." и (...) </summary>
        public static string[] SmartSplit(string s, string sep = " ", int count = -1)
        {
            var res = new List<string>();
            int depth = 0, start = 0;
            bool quoted = false;
            for (int i = 0; i < s.Length; ++i)
            {
                if (quoted)
                {
                    // A backslash inside quotes skips the next character, so an escaped \" does
                    // not end the quoted part.
                    if (s[i] == '\\') ++i;
                    else if (s[i] == '"') quoted = false;
                }
                else if (s[i] == '"') quoted = true;
                else if (s[i] == '(') ++depth;
                else if (s[i] == ')') --depth;
                else if (depth == 0 && res.Count + 1 != count && string.CompareOrdinal(s, i, sep, 0, sep.Length) == 0)
                {
                    res.Add(s.Substring(start, i - start));
                    start = i + sep.Length;
                    // Setting i one before the next part lets ++i land on it. For example, "a b c"
                    // with count 2 cuts once and gives "a" and "b c".
                    i = start - 1;
                }
            }
            // The text after the last cut is always added. An empty s therefore gives one empty
            // word, and two separators in a row give an empty word between them.
            res.Add(s.Substring(start));
            return res.ToArray();
        }
    }
}
