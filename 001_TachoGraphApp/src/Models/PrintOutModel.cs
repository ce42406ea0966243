using System.Runtime.CompilerServices;
using TachoGraphApp.ViewModels.RemoteControl;

namespace TachoGraphApp.Models
{
    /// <summary>
    /// One printout option. ItemType sets which sequence is requested.
    /// </summary>
    public class PrintOutModel 
    {

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        /// <value>The image.</value>
        public string Image { get; set; }

        /// <summary>
        /// Gets or sets the type of the item.
        /// </summary>
        /// <value>The type of the item.</value>
        public SequenceID ItemType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TachoGraphApp.Models.PrintOutModel"/> boxview visibility.
        /// </summary>
        /// <value><c>true</c> if boxiew_visibility; otherwise, <c>false</c>.</value>
        public bool BoxviewVisibility { get; set; }

    }
}
