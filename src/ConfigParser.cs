/*
 * Reads and writes the plain-text config files: one entry per line, with blank lines and lines
 * starting with "//" ignored on read. Key/value files store "key = value" lines built on top of
 * the plain line list. Read errors are logged, never thrown, while write errors propagate to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PartGroupsEditor
{
    public class ConfigParser
    {
        public static List<string> ReadAsList(string file)
        {
            var lines = new List<string>();
            try
            {
                using (var sr = new StreamReader(file))
                {
                    while (!sr.EndOfStream)
                    {
                        // Trimming first means indented comments and whitespace-only lines are
                        // skipped as well.
                        string line = sr.ReadLine().Trim();
                        if (line != "" && !line.StartsWith("//"))
                        {
                            lines.Add(line);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On failure the lines read so far are returned, which is an empty list when the
                // file cannot be opened.
                Log.WriteLine("Error reading '" + file + "':\n" + e.ToString());
            }

            return lines;
        }
        
        public static List<KeyValuePair<string, string>> ReadAsKeyValueList(string file)
        {
            List<string> lines = ReadAsList(file);
            var keyValues = new List<KeyValuePair<string, string>>();
            foreach (var line in lines)
            {
                try
                {
                    // Only the first two pieces are used, so "a = b = c" yields key "a" and value
                    // "b"; a line with no '=' throws on kv[1], and it is logged and skipped.
                    var kv = line.Split('=');
                    keyValues.Add(new KeyValuePair<string, string>(kv[0].Trim(), kv[1].Trim()));
                }
                catch (Exception e)
                {
                    Log.WriteLine("Error parsing '" + file + "':\n" + e.ToString());
                }
            }

            return keyValues;
        }

        public static void Write(string file, List<string> lines)
        {
            // The file is created or overwritten, so the whole list must be passed in every time.
            using (var sw = new StreamWriter(file))
            {
                foreach (var line in lines)
                {
                    sw.WriteLine(line);
                }
            }
        }

        public static void Write(string file, List<KeyValuePair<string, string>> pairs)
        {
            var lines = new List<string>();
            foreach (var pair in pairs)
            {
                // Written with spaces around '=', which ReadAsKeyValueList trims away again.
                lines.Add(pair.Key + " = " + pair.Value);
            }
            Write(file, lines);
        }
    }
}
