// Stand-in for the host program's SDK (namespace litsdk): the variables of a running flow and its
// cancellation. A reference to a string variable is written {name}.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;

namespace litsdk
{
    public class ActivityContext
    {
        private readonly Dictionary<string, string> strVars = new Dictionary<string, string>();
        private readonly Dictionary<string, List<string>> listVars = new Dictionary<string, List<string>>();
        private readonly CancellationToken token;

        public ActivityContext(CancellationToken token = default(CancellationToken))
        {
            this.token = token;
        }

        public string ReplaceVar(string text)
        {
            return Regex.Replace(text, @"\{(\w+)\}", m => strVars.TryGetValue(m.Groups[1].Value, out string value) ? value : m.Value);
        }

        public void SetVarStr(string name, string value)
        {
            strVars[name] = value;
        }

        public string GetStr(string name)
        {
            return strVars[name];
        }

        public bool ContainsStr(string name)
        {
            return strVars.ContainsKey(name);
        }

        public void SetVarList(string name, List<string> value)
        {
            listVars[name] = value;
        }

        public List<string> GetList(string name)
        {
            return listVars[name];
        }

        public bool ContainsList(string name)
        {
            return listVars.ContainsKey(name);
        }

        public void ThrowIfCancellationRequested()
        {
            token.ThrowIfCancellationRequested();
        }
    }
}
