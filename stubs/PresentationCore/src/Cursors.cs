// Stand-in for the test host: WPF's System.Windows.Input.Cursor and Cursors (see
// PresentationCore.csproj). Each standard cursor is one instance, as in WPF; nothing is drawn.
namespace System.Windows.Input
{
    public sealed class Cursor
    {
        private readonly string _name;

        internal Cursor(string name)
        {
            _name = name;
        }

        public override string ToString() => _name;
    }

    public static class Cursors
    {
        public static Cursor Wait { get; } = new Cursor("Wait");
    }
}
