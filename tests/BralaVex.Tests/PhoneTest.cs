using System;
using System.Linq;
using System.Text.RegularExpressions;
using BralaVex.Model;

namespace BralaVex.Tests
{
    /// <summary>
    /// A test on the phone stand-in: the app started on a new database, driven by the phone's
    /// typed commands; things on screen are found by their text.
    /// </summary>
    public abstract class PhoneTest : TestEnvironment
    {
        protected readonly global::Phone.Phone phone = new global::Phone.Phone();

        /// <summary>
        /// What the last command printed, the screen last.
        /// </summary>
        protected string Screen;

        protected PhoneTest()
        {
            CategoryPopupModel.selectedCategoryID = CategoryPopupModel.selectedCategoryName = "";
            TownshipPopupModel.selectedTownshipID = TownshipPopupModel.selectedTownshipName = "";
            Screen = phone.Start();
        }

        protected string Run(string command) => Screen = phone.Run(command);

        protected string Tap(string text, string line = null) => Run("tap " + Number(text, line));

        protected string Type(string text, string value) => Run("type " + Number(text) + " " + value);

        /// <summary>
        /// The number of the first thing on screen whose text starts with text, on the first line
        /// that holds line when it is given.
        /// </summary>
        protected int Number(string text, string line = null)
        {
            string page = Screen.Substring(Screen.LastIndexOf("-----", StringComparison.Ordinal));
            string where = line == null ? page : LineWith(line, page);
            var match = Regex.Matches(where, @"\[(\d+)\] ((?:(?!\[\d+\])[^\n])*)").First(m => m.Groups[2].Value.StartsWith(text));
            return int.Parse(match.Groups[1].Value);
        }

        /// <summary>
        /// The first line on screen (or in text) that holds part.
        /// </summary>
        protected string LineWith(string part, string text = null) => (text ?? Screen).Split('\n').First(l => l.Contains(part));

        /// <summary>
        /// The rows on screen.
        /// </summary>
        protected string[] Rows() => Regex.Matches(Screen, @"\] row: ([^|\n]*)").Select(m => m.Groups[1].Value.Trim()).ToArray();
    }
}
