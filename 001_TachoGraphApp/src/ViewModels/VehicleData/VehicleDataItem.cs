/*
 * Describes one vehicle data row whose text value decides the tint of its button through
 * UpdateButtonColor; by default that value is the translated not-applicable text.
 */
using System;
using Xamarin.Forms;

namespace TachoGraphApp.ViewModels.VehicleData
{
    public class VehicleDataItem
    {
        public int can_four_result { get; set; }
        public string v_image_id { get; set; }
        public int v_group_Id { get; set; }
        public string v_item_name { get; set; }
        public string v_item_value { get; set; } = Localisation.TranslateExtension.ProvideValue("not_applicable");
        public bool is_having_four { get; set; }
        /// <summary>
        /// Read-only inverse of is_having_four, for bindings that need the opposite flag.
        /// </summary>
        public bool is_not_having_four { get { return !is_having_four; } }
        public bool is_separator { get; set; }
        public Color button_color { get; set; } = Color.Transparent;

        /// <summary>
        /// Resets to transparent first, then NA, OFF and RESERVED give light gray, RED gives red,
        /// YELLOW yellow and INFO green; blank or any other text stays transparent.
        /// </summary>
        public void UpdateButtonColor()
        {
            button_color = Color.Transparent;
            if(string.IsNullOrWhiteSpace(v_item_value))
            {
                return;
            }
            // Each branch upper-cases the value before comparing, so "info" and "Info" both give
            // green.
            if (v_item_value.ToUpper().Equals("NA"))
            {
                button_color = Color.LightGray;
            }
            else if (v_item_value.ToUpper().Equals("OFF"))
            {
                button_color = Color.LightGray;
            }
            else if (v_item_value.ToUpper().Equals("RESERVED"))
            {
                button_color = Color.LightGray;
            }
            else if (v_item_value.ToUpper().Equals("RED"))
            {
                button_color = Color.Red;
            }
            else if (v_item_value.ToUpper().Equals("YELLOW"))
            {
                button_color = Color.Yellow;
            }
            else if (v_item_value.ToUpper().Equals("INFO"))
            {
                button_color = Color.Green;
            }
        }
    }
}
