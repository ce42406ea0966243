using System;
using System.Collections.Generic;
namespace TachoGraphApp.Models
{
    /// <summary>
    /// Snapshot of the live counters, driver card and vehicle readings shown by the app. Most
    /// readings are kept as ready-to-show strings, not numbers; only the status, card type and the
    /// two durations are numeric.
    /// </summary>
    public class QUARIREXCounterParameters
    {
        /// <summary>
        /// Whether it is driver card
        /// </summary>
        private bool isDriverCard;

        /// <summary>
        /// SixteenDrivingParameters
        /// </summary>
        private SixteenDrivingParameters sixteenParameters;

        /// <summary>
        /// SixteenDrivingParametersHHMM
        /// </summary>
        private SixteenDrivingParametersHHMM sixteenParametersHHMM;

        /// <summary>
        /// Driving State
        /// </summary>
        private string driverState;

        /// <summary>
        /// Driver Status
        /// </summary>
        private int driverStatus;

        /// <summary>
        /// driver Name
        /// </summary>
        private string driverName;

        /// <summary>
        /// Cumulated Driving Time Previous And Current Week HHMM
        /// </summary>
        private string cumulatedDrivingTimePreviousAndCurrentWeekHHMM;

        /// <summary>
        /// Cumulated Driving Time Previous And Current Week
        /// </summary>
        private long cumulatedDrivingTimePreviousAndCurrentWeek;

        /// <summary>
        /// driver Card Number,range 0 to 16 absent byte value 0 
        /// </summary>
        private string driverCardNumber;

        /// <summary>
        /// Elapsed Duration Of Current Activity
        /// </summary>
        private long elapsedDurationOfCurrentActivity;

        /// <summary>
        /// Elapsed Duration Of Current Activity H:M
        /// </summary>
        private string elapsedDurationOfCurrentActivityHHMM;

        /// <summary>
        /// driver Card Type
        /// </summary>
        private int driverCardType;

        /// <summary>
        /// Tachograph Vehicle Speed
        /// </summary>
        private string tachographVehicleSpeed;

        /// <summary>
        /// Vehicle Registration Number
        /// </summary>
        private string vehicleRegistrationNumber;

        /// <summary>
        /// A1 Voltage
        /// </summary>
        private string a1Voltage;

        /// <summary>
        /// A2 Voltage
        /// </summary>
        private string a2Voltage;

        /// <summary>
        /// Remaining Driving Time Till Next Weekly Rest Period
        /// </summary>
        private string remainingDrivingTimeTillNextWeeklyRestPeriod;

        /// <summary>
        /// Type of next break/rest
        /// </summary>
        private string typeOfNextBreakRest;

        /// <summary>
        /// Continuous Driving Time
        /// </summary>
        private string continuousDrivingTime;

        /// <summary>
        /// DailyDrivingTime
        /// </summary>
        private string dailyDrivingTime;

        /// <summary>
        /// Two Weeks Driving Time
        /// </summary>
        private string twoWeeksDrivingTime;

        /// <summary>
        /// Weekly Driving Time
        /// </summary>
        private string weeklyDrivingTime;

        /// <summary>
        /// Cumulative Break time
        /// </summary>
        private string cumulativeBreakTime;

        /// <summary>
        /// Duration Of Current Rest
        /// </summary>
        private string durationOfCurrentRest;

        /// <summary>
        /// Duration Of Current Rest Period
        /// </summary>
        private string durationOfCurrentRestPeriod;

        /// <summary>
        /// Detected Weekly Rests For Current Week
        /// </summary>
        private string detectedWeeklyRestsForCurrentWeek;

        /// <summary>
        /// Detected Weekly Rests For Last Week
        /// </summary>
        private string detectedWeeklyRestsForLastWeek;

        /// <summary>
        /// Current Daily Working Time
        /// </summary>
        private string currentDailyWorkingTime;

        /// <summary>
        /// Current Week Working Time
        /// </summary>
        private string currentWeekWorkingTime;

        /// <summary>
        /// Fuel Consumption
        /// </summary>
        private string fuelConsumption;

        /// <summary>
        /// Electronic Engine Controller
        /// </summary>
        private string electronicEngineController;

        /// <summary>
        /// Combination Vehicle Weight
        /// </summary>
        private string combinationVehicleWeight;

        /// <summary>
        /// Fms Tell Tale Status
        /// </summary>
        private string fmsTellTaleStatus;

        /// <summary>
        /// Accelerator Pedal
        /// </summary>
        private string acceleratorPedal;

        /// <summary>
        /// Engine Percent Load
        /// </summary>
        private string enginePercentLoad;

        /// <summary>
        /// Cooling Air Conditioning
        /// </summary>
        private string coolingAirConditioning;

        /// <summary>
        /// High Beam Main Beam
        /// </summary>
        private string highBeamMainBeam;

        /// <summary>
        /// Low Beam/Dipped Beam
        /// </summary>
        private string lowBeamDippedBeam;

        /// <summary>
        /// Turn Signals
        /// </summary>
        private string turnSignals;

        /// <summary>
        /// Hazard Warning
        /// </summary>
        private string hazardWarning;

        /// <summary>
        /// Userid
        /// </summary>
        private string userId;

        /// <summary>
        /// Tacho Graph Version
        /// </summary>
        private string dtcoVersion;

        /// <summary>
        /// GPS Source
        /// </summary>
        private string gpsSource;

        /// <summary>
        /// Driver2Name
        /// </summary>
        private string driver2Name;

        /// <summary>
        /// Driver2CardName
        /// </summary>
        private string driver2CardName;

        /// <summary>
        /// VIN
        /// </summary>
        private string vin;

        /// <summary>
        /// High Resolution Total Vehicle Distance
        /// </summary>
        private string highResolutionTotalVehicleDistance;

        /// <summary>
        /// High Resolution Trip Distance
        /// </summary>
        private string highResolutionTripDistance;

        /// <summary>
        /// Engine Speed
        /// </summary>
        private string engineSpeed;

        /// <summary>
        /// Ims Speed
        /// </summary>
        private string imsSpeed;
        /// <summary>
        /// Numeric driver status, next to the textual DriverState.
        /// </summary>
        public virtual int DriverStatus
        {
            get { return driverStatus; }
            set { driverStatus = value; }
        }
        public virtual string TachographVehicleSpeed
        {
            get { return tachographVehicleSpeed; }
            set { tachographVehicleSpeed = value; }
        }
        public virtual string DriverName
        {
            get { return driverName; }
            set { driverName = value; }
        }
        public virtual SixteenDrivingParameters SixteenParameters
        {
            get { return sixteenParameters; }
            set { sixteenParameters = value; }
        }
        /// <summary>
        /// Raw numeric form; the HHMM property holds the same value as display text.
        /// </summary>
        public virtual long CumulatedDrivingTimePreviousAndCurrentWeek
        {
            get { return cumulatedDrivingTimePreviousAndCurrentWeek; }
            set { cumulatedDrivingTimePreviousAndCurrentWeek = value; }
        }
        /// <summary>
        /// Empty string when no card number is known, as the parameterless constructor sets.
        /// </summary>
        public virtual string DriverCardNumber
        {
            get { return driverCardNumber; }
            set { driverCardNumber = value; }
        }
        /// <summary>
        /// Raw numeric form; ElapsedDurationOfCurrentActivityHHMM holds the display text.
        /// </summary>
        public virtual long ElapsedDurationOfCurrentActivity
        {
            get { return elapsedDurationOfCurrentActivity; }
            set { elapsedDurationOfCurrentActivity = value; }
        }
        public virtual int DriverCardType
        {
            get { return driverCardType; }
            set { driverCardType = value; }
        }
        public virtual string VehicleRegistrationNumber
        {
            get { return vehicleRegistrationNumber; }
            set { vehicleRegistrationNumber = value; }
        }
        /// <summary>
        /// Backed by isDriverCard; the property name drops the "is" prefix.
        /// </summary>
        public virtual bool DriverCard
        {
            get { return isDriverCard; }
            set { isDriverCard = value; }
        }

        public virtual SixteenDrivingParametersHHMM SixteenParametersHHMM
        {
            get { return sixteenParametersHHMM; }
            set { sixteenParametersHHMM = value; }
        }
        public virtual string CumulatedDrivingTimePreviousAndCurrentWeekHHMM
        {
            get { return cumulatedDrivingTimePreviousAndCurrentWeekHHMM; }
            set { cumulatedDrivingTimePreviousAndCurrentWeekHHMM = value; }
        }
        /// <summary>
        /// Only the fields set here get non-null defaults. Every other string reading and TtlData
        /// stay null until assigned, so readers must check for null. The two nested parameter
        /// objects always start as fresh instances, never null.
        /// </summary>
        public QUARIREXCounterParameters()
        {
            driverStatus = 0;
            driverName = string.Empty;
            sixteenParameters = new SixteenDrivingParameters();
            sixteenParametersHHMM = new SixteenDrivingParametersHHMM();
            cumulatedDrivingTimePreviousAndCurrentWeekHHMM = string.Empty;
            cumulatedDrivingTimePreviousAndCurrentWeek = 0;
            driverCardNumber = string.Empty;
            elapsedDurationOfCurrentActivity = 0;
            elapsedDurationOfCurrentActivityHHMM = string.Empty;
            driverCardType = 0;
            vehicleRegistrationNumber = string.Empty;
            isDriverCard = false;
            driverState = string.Empty;
            a1Voltage = string.Empty;
            a2Voltage = string.Empty;
        }

  
        /// <summary>
        /// Tacho Graph Elapsed Duration Of Current Activity HH:MM
        /// </summary>
        public virtual string ElapsedDurationOfCurrentActivityHHMM
        {
            get { return elapsedDurationOfCurrentActivityHHMM; }
            set { elapsedDurationOfCurrentActivityHHMM = value; }
        }
        /// <summary>
        /// Driving State
        /// </summary>
        public virtual string DriverState
        {
            get { return driverState; }
            set { driverState = value; }
        }
        /// <summary>
        /// A1 Voltage
        /// </summary>
        public virtual string A1Voltage
        {
            get { return a1Voltage; }
            set { a1Voltage = value; }
        }
        /// <summary>
        /// A2 Voltage
        /// </summary>
        public virtual string A2Voltage
        {
            get { return a2Voltage; }
            set { a2Voltage = value; }
        }
        /// <summary>
        /// Remaining Driving Time Till Next Weekly Rest Period
        /// </summary>
        public virtual string RemainingDrivingTimeTillNextWeeklyRestPeriod
        {
            get { return remainingDrivingTimeTillNextWeeklyRestPeriod; }
            set { remainingDrivingTimeTillNextWeeklyRestPeriod = value; }
        }
        /// <summary>
        /// Type of next break/rest
        /// </summary>
        public virtual string TypeOfNextBreakRest
        {
            get { return typeOfNextBreakRest; }
            set { typeOfNextBreakRest = value; }
        }
        /// <summary>
        /// Continuous Driving Time
        /// </summary>
        public virtual string ContinuousDrivingTime
        {
            get { return continuousDrivingTime; }
            set { continuousDrivingTime = value; }
        }
        /// <summary>
        /// Daily Driving Time
        /// </summary>
        public virtual string DailyDrivingTime
        {
            get { return dailyDrivingTime; }
            set { dailyDrivingTime = value; }
        }
        /// <summary>
        /// Two Weeks Driving Time
        /// </summary>
        public virtual string TwoWeeksDrivingTime
        {
            get { return twoWeeksDrivingTime; }
            set { twoWeeksDrivingTime = value; }
        }
        /// <summary>
        /// Weekly Driving Time
        /// </summary>
        public virtual string WeeklyDrivingTime
        {
            get { return weeklyDrivingTime; }
            set { weeklyDrivingTime = value; }
        }
        /// <summary>
        /// Cumulative Break time
        /// </summary>
        public virtual string CumulativeBreakTime
        {
            get { return cumulativeBreakTime; }
            set { cumulativeBreakTime = value; }
        }
        /// <summary>
        /// Duration Of CurrentRest
        /// </summary>
        public virtual string DurationOfCurrentRest
        {
            get { return durationOfCurrentRest; }
            set { durationOfCurrentRest = value; }
        }
        /// <summary>
        /// Duration Of Current Rest Period
        /// </summary>
        public virtual string DurationOfCurrentRestPeriod
        {
            get { return durationOfCurrentRestPeriod; }
            set { durationOfCurrentRestPeriod = value; }
        }
        /// <summary>
        /// Detected Weekly Rests For Current Week
        /// </summary>
        public virtual string DetectedWeeklyRestsForCurrentWeek
        {
            get { return detectedWeeklyRestsForCurrentWeek; }
            set { detectedWeeklyRestsForCurrentWeek = value; }
        }
        /// <summary>
        /// Detected Weekly Rests For Last Week
        /// </summary>
        public virtual string DetectedWeeklyRestsForLastWeek
        {
            get { return detectedWeeklyRestsForLastWeek; }
            set { detectedWeeklyRestsForLastWeek = value; }
        }
        /// <summary>
        /// Current Daily Working Time 
        /// </summary>
        public virtual string CurrentDailyWorkingTime
        {
            get { return currentDailyWorkingTime; }
            set { currentDailyWorkingTime = value; }
        }
        ///Current Week Working Time
        public virtual string CurrentWeekWorkingTime
        {
            get { return currentWeekWorkingTime; }
            set { currentWeekWorkingTime = value; }
        }
        ///Fuel Consumption
        public virtual string FuelConsumption
        {
            get { return fuelConsumption; }
            set { fuelConsumption = value; }
        }

        /// <summary>
        /// The plain string readings below have no default and are null on a new instance.
        /// </summary>
        public virtual string AcceleratorPedal
        {
            get { return acceleratorPedal; }
            set { acceleratorPedal = value; }
        }
        public virtual string EnginePercentLoad
        {
            get { return enginePercentLoad; }
            set { enginePercentLoad = value; }
        }
        public virtual string CoolingAirConditioning
        {
            get { return coolingAirConditioning; }
            set { coolingAirConditioning = value; }
        }
        public virtual string HighBeamMainBeam
        {
            get { return highBeamMainBeam; }
            set { highBeamMainBeam = value; }
        }
        public virtual string LowBeamDippedBeam
        {
            get { return lowBeamDippedBeam; }
            set { lowBeamDippedBeam = value; }
        }
        public virtual string TurnSignals
        {
            get { return turnSignals; }
            set { turnSignals = value; }
        }
        public virtual string HazardWarning
        {
            get { return hazardWarning; }
            set { hazardWarning = value; }
        }
        /// <summary>
        /// Combination Vehicle Weight
        /// </summary>
        public virtual string CombinationVehicleWeight
        {
            get { return combinationVehicleWeight; }
            set { combinationVehicleWeight = value; }
        }
        /// <summary>
        /// Electronic Engine Controller
        /// </summary>
        public virtual string ElectronicEngineController
        {
            get { return electronicEngineController; }
            set { electronicEngineController = value; }
        }
        /// <summary>
        /// Fms Tell Tale Status
        /// </summary>
        public virtual string FmsTellTaleStatus
        {
            get { return fmsTellTaleStatus; }
            set { fmsTellTaleStatus = value; }
        }
        /// <summary>
        /// User Id
        /// </summary>
        public virtual string UserId
        {
            get { return userId; }
            set { userId = value; }
        }
        /// <summary>
        /// Tacho Graph Version
        /// </summary>
        public virtual string DtcoVersion
        {
            get { return dtcoVersion; }
            set { dtcoVersion = value; }
        }
        /// <summary>
        /// GPS Source
        /// </summary>
        public virtual string GPSSource
        {
            get { return gpsSource; }
            set { gpsSource = value; }
        }
        /// <summary>
        /// Driver2 Name
        /// </summary>
        public virtual string Driver2Name
        {
            get { return driver2Name; }
            set { driver2Name = value; }
        }
        /// <summary>
        /// Driver2 Card Name
        /// </summary>
        public virtual string Driver2CardName
        {
            get { return driver2CardName; }
            set { driver2CardName = value; }
        }
        /// <summary>
        /// VIN
        /// </summary>
        public virtual string Vin
        {
            get { return vin; }
            set { vin = value; }
        }
        public virtual string HighResolutionTotalVehicleDistance
        {
            get { return highResolutionTotalVehicleDistance; }
            set { highResolutionTotalVehicleDistance = value; }
        }
        public virtual string HighResolutionTripDistance
        {
            get { return highResolutionTripDistance; }
            set { highResolutionTripDistance = value; }
        }
        public virtual string EngineSpeed
        {
            get { return engineSpeed; }
            set { engineSpeed = value; }
        }
        /// <summary>
        /// Stored as text like the other engine readings.
        /// </summary>
        public virtual string ImsSpeed
        {
            get { return imsSpeed; }
            set { imsSpeed = value; }
        }
        /// <summary>
        /// TTL TimeData
        /// </summary>
        private List<String> ttlData;

        /// <summary>
        /// TTL TimeData
        /// </summary>
        public virtual List<String> TtlData
        {
            // Null unless set here or through the full constructor.
            get { return ttlData; }
            set { ttlData = value; }
        }

        /// <summary>
        /// Assigns every field as given, with no null checks or defaults. Null arguments stay null,
        /// unlike with the parameterless constructor. The list and the nested objects are stored by
        /// reference, so later changes by the caller show through this instance.
        /// </summary>
        public QUARIREXCounterParameters(List<String> ttlData, int driverStatus, string driverState, string driverName, SixteenDrivingParameters sixteenParameters, SixteenDrivingParametersHHMM sixteenParametersHHMM, string cumulatedDrivingTimePreviousAndCurrentWeekHHMM, long cumulatedDrivingTimePreviousAndCurrentWeek, string driverCardNumber, long elapsedDurationOfCurrentActivity, string elapsedDurationOfCurrentActivityHHMM, int driverCardType, string vehicleRegistrationNumber, bool isDriverCard, string tachographVehicleSpeed, string a1Voltage, string a2Voltage, string remainingDrivingTimeTillNextWeeklyRestPeriod, string typeOfNextBreakRest, string continuousDrivingTime, string dailyDrivingTime, string twoWeeksDrivingTime, string weeklyDrivingTime, string cumulativeBreakTime, string durationOfCurrentRest, string durationOfCurrentRestPeriod, string detectedWeeklyRestsForCurrentWeek, string detectedWeeklyRestsForLastWeek, string currentDailyWorkingTime, string currentWeekWorkingTime, string fuelConsumption, string electronicEngineController, string combinationVehicleWeight, string fmsTellTaleStatus, string acceleratorPedal, string enginePercentLoad, string coolingAirConditioning, string highBeamMainBeam, string lowBeamDippedBeam, string turnSignals, string hazardWarning, string userId, string dtcoVersion, string driver2Name, string driver2CardName, string vin, string highResolutionTotalVehicleDistance, string highResolutionTripDistance, string engineSpeed, string imsSpeed)
        {
            this.ttlData = ttlData;
            this.driverStatus = driverStatus;
            this.driverState = driverState;
            this.driverName = driverName;
            this.sixteenParameters = sixteenParameters;
            this.sixteenParametersHHMM = sixteenParametersHHMM;
            this.cumulatedDrivingTimePreviousAndCurrentWeekHHMM = cumulatedDrivingTimePreviousAndCurrentWeekHHMM;
            this.cumulatedDrivingTimePreviousAndCurrentWeek = cumulatedDrivingTimePreviousAndCurrentWeek;
            this.driverCardNumber = driverCardNumber;
            this.elapsedDurationOfCurrentActivity = elapsedDurationOfCurrentActivity;
            this.elapsedDurationOfCurrentActivityHHMM = elapsedDurationOfCurrentActivityHHMM;
            this.driverCardType = driverCardType;
            this.vehicleRegistrationNumber = vehicleRegistrationNumber;
            this.isDriverCard = isDriverCard;
            this.tachographVehicleSpeed = tachographVehicleSpeed;
            this.a1Voltage = a1Voltage;
            this.a2Voltage = a2Voltage;
            this.remainingDrivingTimeTillNextWeeklyRestPeriod = remainingDrivingTimeTillNextWeeklyRestPeriod;
            this.typeOfNextBreakRest = typeOfNextBreakRest;
            this.continuousDrivingTime = continuousDrivingTime;
            this.dailyDrivingTime = dailyDrivingTime;
            this.twoWeeksDrivingTime = twoWeeksDrivingTime;
            this.weeklyDrivingTime = weeklyDrivingTime;
            this.cumulativeBreakTime = cumulativeBreakTime;
            this.durationOfCurrentRest = durationOfCurrentRest;
            this.durationOfCurrentRestPeriod = durationOfCurrentRestPeriod;
            this.detectedWeeklyRestsForCurrentWeek = detectedWeeklyRestsForCurrentWeek;
            this.detectedWeeklyRestsForLastWeek = detectedWeeklyRestsForLastWeek;
            this.currentDailyWorkingTime = currentDailyWorkingTime;
            this.currentWeekWorkingTime = currentWeekWorkingTime;
            this.fuelConsumption = fuelConsumption;
            this.electronicEngineController = electronicEngineController;
            this.combinationVehicleWeight = combinationVehicleWeight;
            this.fmsTellTaleStatus = fmsTellTaleStatus;
            this.acceleratorPedal = acceleratorPedal;
            this.enginePercentLoad = enginePercentLoad;
            this.coolingAirConditioning = coolingAirConditioning;
            this.highBeamMainBeam = highBeamMainBeam;
            this.lowBeamDippedBeam = lowBeamDippedBeam;
            this.turnSignals = turnSignals;
            this.hazardWarning = hazardWarning;
            this.userId = userId;
            this.dtcoVersion = dtcoVersion;
            this.driver2Name = driver2Name;
            this.driver2CardName = driver2CardName;
            this.vin = vin;
            this.highResolutionTotalVehicleDistance = highResolutionTotalVehicleDistance;
            this.highResolutionTripDistance = highResolutionTripDistance;
            this.engineSpeed = engineSpeed;
            this.imsSpeed = imsSpeed;
        }
    }
}
