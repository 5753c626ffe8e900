using System;
using System.Text.RegularExpressions;
using System.Threading;
using Selvenor.Smartscan.Device;

namespace Selvenor.Smartscan.Tests
{
    /// <summary>
    /// Drives the phone as a user does: by what the screen shows.
    /// </summary>
    public class Screen
    {
        private readonly Phone phone;

        public Screen(Phone phone)
        {
            this.phone = phone;
            Text = phone.Run("");
        }

        public string Text { get; private set; }

        /// <summary>
        /// Runs "verb N rest" on the numbered element whose line holds the label.
        /// </summary>
        public string Act(string verb, string label, string rest = "")
        {
            var match = Regex.Match(Text, @"\[(\d+)\][^\n]*" + Regex.Escape(label));
            if (!match.Success)
                throw new InvalidOperationException($"No \"{label}\" on the screen:\n{Text}");
            return Run($"{verb} {match.Groups[1].Value} {rest}".Trim());
        }

        public string Run(string command) => Text = phone.Run(command);

        /// <summary>
        /// Looks again until the screen holds the text (at most 30 s).
        /// </summary>
        public string WaitFor(string text)
        {
            for (var i = 0; i < 60 && !Text.Contains(text); i++)
            {
                Thread.Sleep(500);
                Run("");
            }
            return Text;
        }
    }
}
