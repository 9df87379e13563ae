// Stand-in for Unity's TextAsset: the text of a data file under Resources.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal TextAsset() { text = ""; }

        internal TextAsset(string text) { this.text = text; }

        public string text { get; private set; }
    }
}
