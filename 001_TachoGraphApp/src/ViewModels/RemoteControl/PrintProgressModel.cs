/*
 * Holds a printout's progress for binding, with each setter storing its value and then raising
 * PropertyChanged under the property's own name, which CallerMemberName supplies. A bound view
 * therefore redraws only the value that changed. The four-value constructor writes the backing
 * fields directly, so it raises no events, and IsCancelEnabled starts false.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TachoGraphApp.ViewModels.RemoteControl
{
    /// <summary>
    /// The progress of a printout sequence shown on the driver day page: ProgressCurrent of
    /// ProgressMax steps, the step's message and whether it may be cancelled.
    /// </summary>
    public class PrintProgressModel : INotifyPropertyChanged
    {
        private string title;
        private string message;
        private int progressMax;
        private int progressCurrent;
        private bool isCancelEnabled;

        public PrintProgressModel()
        {
        }

        public PrintProgressModel(string title, string message, int progressMax, int progressCurrent)
        {
            this.title = title;
            this.message = message;
            this.progressMax = progressMax;
            this.progressCurrent = progressCurrent;
        }

        public string Title { get => title; set { title = value; OnPropertyChanged(); } }

        public string Message { get => message; set { message = value; OnPropertyChanged(); } }

        public int ProgressMax { get => progressMax; set { progressMax = value; OnPropertyChanged(); } }

        /// <summary>
        /// The setters keep no link between ProgressCurrent and ProgressMax, so changing both takes
        /// two separate sets and raises two change events.
        /// </summary>
        public int ProgressCurrent { get => progressCurrent; set { progressCurrent = value; OnPropertyChanged(); } }

        public bool IsCancelEnabled { get => isCancelEnabled; set { isCancelEnabled = value; OnPropertyChanged(); } }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional invoke lets a setter run before any view subscribes without
        /// throwing.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
