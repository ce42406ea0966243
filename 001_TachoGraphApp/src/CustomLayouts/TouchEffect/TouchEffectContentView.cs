/*
 * Wraps content in a ContentView that runs a bound Command on tap after a brief fade. Initialize,
 * called from the constructor, adds a tap recognizer whose command is TransitionCommand. That
 * command clears IsCommandEnabled, fades the view to half opacity and back while enabled, executes
 * Command with CommandParameter, then waits two seconds before setting the flag again. An
 * exception is written to ConsoleManager and is followed by the same two-second wait.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using TachoGraphApp.CustomLayouts;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.CustomLayouts.TouchEffect
{
    [Preserve(AllMembers = true)]
    public class TouchEffectContentView : ContentView
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TouchEffectContentView), default);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TouchEffectContentView), default);
        public TouchEffectContentView()
        {
            Initialize();
        }

        /// <summary>
        /// Returned by TransitionCommand's CanExecute; false during the fade, the Command call and
        /// the two-second pause after it.
        /// </summary>
        private bool IsCommandEnabled = true;

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        private ICommand TransitionCommand =>
            new Command(
            async (command) =>
            {
                try
                {
                    EnableCommand(false);
                    // A disabled view skips the fade but still runs Command.
                    if (IsEnabled)
                    {
                        await this.FadeTo(0.5, 200, Easing.Linear);
                        await Task.Delay(100);
                        await this.FadeTo(1, 200, Easing.Linear);
                    }
                    Command?.Execute(CommandParameter);
                    // Until this delay ends, CanExecute returns false, so repeated taps are
                    // refused for two seconds.
                    await Task.Delay(2000);
                    EnableCommand(true);
                }
                catch (Exception e)
                {
                    ConsoleManager.WriteLine(e.ToString());
                    await Task.Delay(2000);
                    EnableCommand(true);
                }
            }, (command) =>
            {
                return IsCommandEnabled;
            });

        void EnableCommand(bool _IsCommandEnabled)
        {
            IsCommandEnabled = _IsCommandEnabled;
            // Posted to the main thread because ChangeCanExecute raises CanExecuteChanged, whose
            // handlers may touch the UI.
            Device.BeginInvokeOnMainThread(() =>
            {
                (TransitionCommand as Command).ChangeCanExecute();
            });
        }

        public void Initialize()
        {
            GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = TransitionCommand
            });
        }
    }
}
