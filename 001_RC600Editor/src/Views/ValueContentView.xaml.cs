using RC600_Editor.Classes;

namespace RC600_Editor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ValueContentView : ContentView
    {
        /// <summary>
        /// Plain property, not bindable; later changes send no notification to bindings.
        /// </summary>
        public Color Stroke { get; set; }

        private sealed partial class gp
        {
            public gp()
            {
            }
        }
    }
}
