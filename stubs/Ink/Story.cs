// Stand-in for the Ink runtime (inkle, namespace Ink.Runtime): a plain Story that reads its own
// small JSON shape (not compiled Ink), written from the game's callers (DialogManager and the
// dialog windows).
//
// JSON shape of a dialog file (Dialogs/<Language>/<id>.json):
// {
//   "tags": ["encounter", "bribe", "fight"],            // globalTags: first = window type, rest = endings
//   "variables": { "exit": "", "first_opponent": "thug", "money": 0 },
//   "lines": ["thug: Pay up.", "player: Hm."],           // returned one by one by Continue()
//   "choices": [                                         // offered (currentChoices) once the lines are read
//     { "text": "Pay", "set": { "exit": "bribe" }, "lines": ["thug: Wise."],
//       "if": ["money", ">=", "price"] },                // offered only while this holds
//     { "text": "Fight", "set": { "exit": "fight" }, "lines": ["thug: Your call."],
//       "choices": [ ... ] }                             // a choice may offer further choices
//   ]
// }
// All keys are optional. "variables" declares what variablesState.Contains finds; JSON strings
// become string, whole numbers int, other numbers float, true/false bool, null null.
// "if" compares a variable with a variable or a number (>=, >, <=, <, ==) when the choices are read.
// ChooseChoiceIndex(i) applies that choice's "set" to the variables, then the story continues with
// the choice's own "lines" and "choices". "{name}" in a line is replaced by the variable's value.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace Ink.Runtime
{
    public class Choice
    {
        public string text { get; set; }
        public int index { get; set; }

        internal JsonElement source;
    }

    public class VariablesState
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public object this[string variableName]
        {
            get
            {
                object value;
                return values.TryGetValue(variableName, out value) ? value : null;
            }
            set { values[variableName] = value; }
        }

        public bool Contains(string variableName)
        {
            return values.ContainsKey(variableName);
        }
    }

    public class Story
    {
        private readonly VariablesState variables = new VariablesState();
        private readonly List<string> tags;
        private List<string> lines = new List<string>();
        private readonly List<JsonElement> choiceSources = new List<JsonElement>();
        private int nextLine;

        public Story(string jsonString)
        {
            using (JsonDocument doc = JsonDocument.Parse(jsonString))
            {
                JsonElement root = doc.RootElement.Clone();
                JsonElement element;
                if (root.TryGetProperty("tags", out element))
                {
                    tags = new List<string>();
                    foreach (JsonElement tag in element.EnumerateArray())
                        tags.Add(tag.GetString());
                }
                if (root.TryGetProperty("variables", out element))
                    SetVariables(element);
                Enter(root);
            }
        }

        public List<string> globalTags
        {
            get { return tags; }
        }

        public VariablesState variablesState
        {
            get { return variables; }
        }

        public bool canContinue
        {
            get { return nextLine < lines.Count; }
        }

        /// <summary>
        /// Choices are offered only once every line before them has been read, and only those
        /// whose "if" holds.
        /// </summary>
        public List<Choice> currentChoices
        {
            get
            {
                var offered = new List<Choice>();
                if (canContinue) return offered;
                foreach (JsonElement choice in choiceSources)
                {
                    JsonElement element;
                    if (choice.TryGetProperty("if", out element) && !Holds(element)) continue;
                    offered.Add(new Choice
                    {
                        text = choice.TryGetProperty("text", out element) ? element.GetString() : "",
                        index = offered.Count,
                        source = choice
                    });
                }
                return offered;
            }
        }

        public string Continue()
        {
            if (!canContinue)
                throw new System.InvalidOperationException("Story: can't continue, no more lines.");
            return Substitute(lines[nextLine++]);
        }

        public void ChooseChoiceIndex(int choiceIdx)
        {
            List<Choice> offered = currentChoices;
            if (choiceIdx < 0 || choiceIdx >= offered.Count)
                throw new System.ArgumentOutOfRangeException(nameof(choiceIdx), "Story: no such choice.");
            JsonElement source = offered[choiceIdx].source;
            JsonElement set;
            if (source.TryGetProperty("set", out set))
                SetVariables(set);
            Enter(source);
        }

        private void Enter(JsonElement node)
        {
            lines = new List<string>();
            choiceSources.Clear();
            nextLine = 0;
            JsonElement element;
            if (node.TryGetProperty("lines", out element))
            {
                foreach (JsonElement line in element.EnumerateArray())
                    lines.Add(line.GetString());
            }
            if (node.TryGetProperty("choices", out element))
            {
                foreach (JsonElement choice in element.EnumerateArray())
                    choiceSources.Add(choice);
            }
        }

        private bool Holds(JsonElement condition)
        {
            float left = Operand(condition[0]);
            float right = Operand(condition[2]);
            switch (condition[1].GetString())
            {
                case ">=": return left >= right;
                case ">": return left > right;
                case "<=": return left <= right;
                case "<": return left < right;
                default: return left == right;
            }
        }

        /// <summary>A number, or the numeric value of the variable a string names.</summary>
        private float Operand(JsonElement operand)
        {
            if (operand.ValueKind == JsonValueKind.Number) return operand.GetSingle();
            return System.Convert.ToSingle(variables[operand.GetString()], CultureInfo.InvariantCulture);
        }

        private void SetVariables(JsonElement values)
        {
            foreach (JsonProperty property in values.EnumerateObject())
                variables[property.Name] = ToValue(property.Value);
        }

        private static object ToValue(JsonElement value)
        {
            switch (value.ValueKind)
            {
                case JsonValueKind.String: return value.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Number:
                    int i;
                    if (value.TryGetInt32(out i)) return i;
                    return value.GetSingle();
                case JsonValueKind.Null: return null;
                default: return value.GetRawText();
            }
        }

        private string Substitute(string line)
        {
            int start = line.IndexOf('{');
            while (start >= 0)
            {
                int end = line.IndexOf('}', start + 1);
                if (end < 0) break;
                string name = line.Substring(start + 1, end - start - 1);
                if (!variables.Contains(name))
                {
                    start = line.IndexOf('{', end + 1);
                    continue;
                }
                string text = System.Convert.ToString(variables[name], CultureInfo.InvariantCulture);
                line = line.Substring(0, start) + text + line.Substring(end + 1);
                start = line.IndexOf('{', start + text.Length);
            }
            return line;
        }
    }
}
