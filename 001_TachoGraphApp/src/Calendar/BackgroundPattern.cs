/*
 * Sums percentage sizes of earlier cells in Pattern, a flat row-major list with columns cells per
 * row, to place a cell.
 */
using System.Collections.Generic;

namespace TachoGraphApp.Calendar
{
    public class BackgroundPattern{

        public List<Pattern> Pattern;
        protected int columns;

        public BackgroundPattern(int columns){
            this.columns = columns;
        }

        /// <summary>
        /// With columns 3 and t 7, this adds the heights of cells 4 and 1, the cells above in the
        /// same column.
        /// </summary>
        public float GetTop(int t){
            var z = 0f;

            var i = t -columns;
            while(i > -1){
               z += Pattern[i].HightPercent; 
               i -= columns;
            }
            return z;
        }

        /// <summary>
        /// Stops after the row's first cell; with columns 3 and l 5, this adds the widths of cells
        /// 4 and 3.
        /// </summary>
        public float GetLeft(int l){
            var z = 0f;

            for(var i = l-1;i > -1 && (i+1) % columns != 0;i--){
               z += Pattern[i].WidthPercent;
            }
 
            return z;
        }

    }
}
