// Stand-in for FeedBack.exe, the feedback uploader that FeedBackForm starts beside the app with
// -S <from> -C <content> -A <log folder> -E <registered e-mail> -P <product id>. It sends
// nothing: it writes the message it would send into one file in the Outbox folder beside itself
// and prints that file's path. Any other argument, or a switch without its value, is an error
// (exit code 2) and nothing is written.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FeedBack
{
    static class Program
    {
        static readonly string[] Switches = { "-S", "-C", "-A", "-E", "-P" };

        static int Main(string[] args)
        {
            var values = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i += 2)
            {
                if (Array.IndexOf(Switches, args[i]) < 0 || i + 1 >= args.Length)
                {
                    Console.Error.WriteLine("FeedBack: unexpected argument: " + args[i]);
                    Console.Error.WriteLine("usage: FeedBack.exe -S from -C content -A logFolder -E regEmail -P productId");
                    return 2;
                }
                values[args[i]] = args[i + 1];
            }

            string logFolder = Value(values, "-A");
            var message = new StringBuilder();
            message.AppendLine("From: " + Value(values, "-S"));
            message.AppendLine("Email: " + Value(values, "-E"));
            message.AppendLine("ProductId: " + Value(values, "-P"));
            message.AppendLine("LogFolder: " + logFolder);
            if (logFolder.Length > 0 && Directory.Exists(logFolder))
            {
                string[] files = Directory.GetFiles(logFolder);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    message.AppendLine("Attachment: " + Path.GetFileName(file));
                }
            }
            message.AppendLine("Content:");
            message.AppendLine(Value(values, "-C"));

            string outbox = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Outbox");
            Directory.CreateDirectory(outbox);
            string name = "message-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff");
            string path = Path.Combine(outbox, name + ".txt");
            for (int n = 1; File.Exists(path); n++)
            {
                path = Path.Combine(outbox, name + "-" + n + ".txt");
            }
            File.WriteAllText(path, message.ToString(), new UTF8Encoding(false));
            Console.WriteLine(path);
            return 0;
        }

        static string Value(Dictionary<string, string> values, string name)
        {
            string value;
            return values.TryGetValue(name, out value) ? value : string.Empty;
        }
    }
}
