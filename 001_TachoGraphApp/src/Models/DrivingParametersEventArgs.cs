/*
 * Event arguments that carry a RadialArcParameters and a QUARIREXCounterParameters together, so a
 * handler receives both parameter sets from a single raised event.
 */
using TachoGraphApp.ViewModels.QUARIREXCounterAlgo;
using System;

namespace TachoGraphApp.Models
{
    public class DrivingParametersEventArgs : EventArgs
    {
        #region "public data members"
        private RadialArcParameters _radialArcParamaters;
        private QUARIREXCounterParameters _quarirexCounterParameters;

        /// <summary>
        /// Both references are stored exactly as given, with no null check; handlers can also
        /// replace either one afterwards through the public setters.
        /// </summary>
        public DrivingParametersEventArgs(RadialArcParameters radialArcParamaters, QUARIREXCounterParameters quarirexCounterParameters)
        {
            _radialArcParamaters = radialArcParamaters;
            _quarirexCounterParameters = quarirexCounterParameters;
        }


        public RadialArcParameters RadialArcParameters
        {
            get { return _radialArcParamaters; }
            set { _radialArcParamaters = value; }
        }

        public QUARIREXCounterParameters QUARIREXCounterParameters
        {
            get { return _quarirexCounterParameters; }
            set { _quarirexCounterParameters = value; }
        }
        #endregion
    }
}
