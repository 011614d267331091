// Stand-in for the SkiaSharp.Extended.UI package, which no registry serves: a view with the bindable
// properties the app sets. The animation renderer is not rebuilt.
namespace SkiaSharp.Extended.UI.Controls
{
    public class SKLottieView : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(string), typeof(SKLottieView));
        public static readonly BindableProperty RepeatCountProperty = BindableProperty.Create(nameof(RepeatCount), typeof(int), typeof(SKLottieView), 0);

        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public int RepeatCount
        {
            get => (int)GetValue(RepeatCountProperty);
            set => SetValue(RepeatCountProperty, value);
        }
    }
}
