using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.CustomLayouts.TouchEffect
{
    /// <summary>
    /// A frame that reacts to a tap like TouchEffectContentView: it fades and runs Command. A
    /// square menu tile keeps its height equal to its width.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class TouchEffectFrame : Frame
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TouchEffectFrame), default(ICommand));

        public TouchEffectFrame()
        {
            TouchEffectCommand.Attach(this, () => Command, () => IsSquareMenu);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public bool IsSquareMenu { get; set; }
    }

    /// <summary>
    /// A grid (a dashboard tile) that fades and runs Command when tapped; a square tile keeps its
    /// height equal to its width.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class TouchEffectGrid : Grid
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TouchEffectGrid), default(ICommand));

        public TouchEffectGrid()
        {
            TouchEffectCommand.Attach(this, () => Command, () => IsSquare);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public bool IsSquare { get; set; }
    }

    static class TouchEffectCommand
    {
        /// <summary>
        /// A tap fades the view and runs the command it has then; a square view keeps its height
        /// equal to its width.
        /// </summary>
        public static void Attach(View view, Func<ICommand> command, Func<bool> isSquare)
        {
            view.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (!view.IsEnabled || command() == null)
                        return;
                    await view.FadeTo(0.5, 200, Easing.Linear);
                    await view.FadeTo(1, 200, Easing.Linear);
                    command().Execute(null);
                })
            });
            view.SizeChanged += (sender, e) =>
            {
                if (isSquare() && view.Width > 0)
                    view.HeightRequest = view.Width;
            };
        }
    }

    /// <summary>
    /// Views that pages make tappable with their own gesture recognizers; the platform gives them
    /// the touch feedback.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class TouchEffectStackLayout : StackLayout
    {
    }

    [Preserve(AllMembers = true)]
    public class TouchEffectLabel : Label
    {
    }

    [Preserve(AllMembers = true)]
    public class TouchEffectImage : Image
    {
    }
}
