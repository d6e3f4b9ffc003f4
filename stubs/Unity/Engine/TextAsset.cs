// Stand-in of Unity's TextAsset for this game's console player: a text file's contents, registered by content code.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }
}
