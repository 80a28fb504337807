// Stand-in for the missing Deska framework: builds a script line by line and saves it to a file.
using System.Globalization;
using System.IO;
using System.Text;

namespace Deska.Scripting
{
    public interface IScriptWriter
    {
        void AppendLine(string format, params object[] args);

        void SaveToFile(string fileName);
    }

    public class ScriptWriter : IScriptWriter
    {
        private readonly StringBuilder text = new StringBuilder();

        public void AppendLine(string format, params object[] args)
        {
            this.text.AppendFormat(CultureInfo.InvariantCulture, format, args).AppendLine();
        }

        public void SaveToFile(string fileName)
        {
            File.WriteAllText(fileName, this.text.ToString());
            this.text.Clear();
        }
    }
}
