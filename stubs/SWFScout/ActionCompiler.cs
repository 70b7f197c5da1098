// Part of the SWFScout stand-in: compiles ActionScript into SWF action bytes, but only the simple
// timeline statements stop(), play(), stopAllSounds(), gotoAndStop(n) and gotoAndPlay(n) with a
// literal frame number, each optionally on _root. Every other statement (a whole block such as a
// function or an if included) is left out and reported in the log.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace SWFScout
{
    internal static class ActionCompiler
    {
        static readonly Regex Simple = new Regex(@"^(_root\.)?(stop|play|stopAllSounds|gotoAndStop|gotoAndPlay)\s*\(\s*(\d*)\s*\)$");

        public static byte[] Compile(string script, StringBuilder log)
        {
            var actions = new MemoryStream();
            foreach (string statement in Statements(script))
            {
                Match m = Simple.Match(statement);
                bool isGoto = m.Groups[2].Value.StartsWith("goto");
                if (!m.Success || isGoto != (m.Groups[3].Length > 0))
                {
                    log.AppendLine("Not compiled: " + Regex.Replace(statement, @"\s+", " "));
                    continue;
                }
                bool onRoot = m.Groups[1].Success;
                if (onRoot) Action(actions, 0x8B, Encoding.UTF8.GetBytes("/\0")); // SetTarget root
                switch (m.Groups[2].Value)
                {
                    case "stop": actions.WriteByte(0x07); break;
                    case "play": actions.WriteByte(0x06); break;
                    case "stopAllSounds": actions.WriteByte(0x09); break;
                    default:
                        int frame = int.Parse(m.Groups[3].Value) - 1; // GotoFrame counts from 0
                        Action(actions, 0x81, new[] { (byte)frame, (byte)(frame >> 8) });
                        if (m.Groups[2].Value == "gotoAndPlay") actions.WriteByte(0x06);
                        break;
                }
                if (onRoot) Action(actions, 0x8B, new byte[] { 0 }); // SetTarget back
            }
            return actions.ToArray();
        }

        static void Action(MemoryStream actions, int code, byte[] data)
        {
            actions.WriteByte((byte)code);
            actions.WriteByte((byte)data.Length);
            actions.WriteByte((byte)(data.Length >> 8));
            actions.Write(data, 0, data.Length);
        }

        /// <summary>Top-level statements: split at ';', a statement with a {block} ends with its closing brace.</summary>
        static List<string> Statements(string script)
        {
            var statements = new List<string>();
            var current = new StringBuilder();
            int depth = 0;
            foreach (char c in script + ";")
            {
                if (c == ';' && depth == 0 || c == '}' && --depth == 0)
                {
                    if (c == '}') current.Append(c);
                    if (current.ToString().Trim().Length > 0) statements.Add(current.ToString().Trim());
                    current.Clear();
                    continue;
                }
                if (c == '{') depth++;
                current.Append(c);
            }
            return statements;
        }
    }
}
