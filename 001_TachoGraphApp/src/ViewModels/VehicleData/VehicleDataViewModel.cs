/*
 * Shows live vehicle readings from a tachograph connection by implementing the ZensaVioListener
 * callbacks: it asks the device which CAN values are configured, then requests them one at a time
 * and turns each decoded reply into rows of VehicleDataList. StartFetching sends the configuration
 * request, Receive dispatches on the reply code, ValidateCommandConfigured marks which requests
 * exist, and ExecuteConfiguredCommand sends the next pending one, so each reply triggers the
 * following request. Decoded values build up in one QUARIREXCounterParameters object, and
 * DisplayDataOnScreen redraws every group from it. Retry counts and the reply mode live in static
 * App fields, and the previous fuel and distance readings are kept in PreferencesUtil.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.Resends;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;
using TachoGraphApp.Utilities.DTCOUtilities;
using Xamarin.Forms;
using static TachoGraphApp.Utilities.DTCOUtilities.DTCOConstants;

namespace TachoGraphApp.ViewModels.VehicleData
{
    /// <summary>
    /// Receives its connection events and replies through the ZensaVioListener methods below; the
    /// row groups built in the constructor are addressed by fixed index afterwards, so their order
    /// must not change.
    /// </summary>
    public class VehicleDataViewModel : BaseViewModel, ZensaVioListener
    {
        /// <summary>
        /// TTL row state: -1 means DisplayDataOnScreen appends TTL rows, and 1 means it overwrites
        /// rows already in place by position.
        /// </summary>
        private int firstPass = -1;

        /// <summary>
        /// Latest parsed fuel and distance values, plus the previous ones read back from
        /// PreferencesUtil; all are set to 0 when parsing fails.
        /// </summary>
        private double currentOdometer;
        private double lastOdometer;
        private double currentFuel;
        private double lastFuel;

        /// <summary>
        /// Counts TTL replies in the current round; at four it hands the buffered replies on for
        /// decoding and starts again from zero.
        /// </summary>
        private int countCAN3Commands;

        /// <summary>
        /// Per-request state: FOUND after the configuration reply or a partial TTL round, EXECUTED
        /// once its reply has been handled; ExecuteConfiguredCommand sends the first request that
        /// is neither NOT_FOUND nor EXECUTED.
        /// </summary>
        private COMMAND_CONFIG IS_CAN_PGN_FUEL;
        private COMMAND_CONFIG IS_CAN_PGN_EEC;
        private COMMAND_CONFIG IS_CAN_PGN_TTL;
        private COMMAND_CONFIG IS_CAN_PGN_WEIGHT;
        private COMMAND_CONFIG IS_CAN_PGN_DISTANCE;
        /// <summary>
        /// Holds the last decoded value of every request, so a display triggered by one reply still
        /// shows the values from earlier replies.
        /// </summary>
        private QUARIREXCounterParameters objCounterParameters;

        /// <summary>
        /// Collects raw TTL replies until four have arrived; ttlRawData points to whatever list the
        /// current display call reads.
        /// </summary>
        private List<string> ttlData;
        private List<string> ttlRawData;
        private ObservableCollection<VehicleData> vehicleDataList;
        /// <summary>
        /// Stays false until the configuration reply arrives; while false, Error and Receive count
        /// retries instead of handling data.
        /// </summary>
        private bool firstCommandReceive = false;

        public ObservableCollection<VehicleData> VehicleDataList
        {
            get => vehicleDataList;
            set
            {
                // Raises the change notification only when a different collection object is
                // assigned, not when the same one is set again.
                if (value != vehicleDataList)
                {
                    vehicleDataList = value;
                    OnPropertyChanged();
                }
            }
        }

        public VehicleDataViewModel()
        {
            objCounterParameters = new QUARIREXCounterParameters();
            // The capacity of five only sizes the buffer; the round itself ends after four TTL
            // replies.
            ttlData = new List<string>(5);
            ttlRawData = new List<string>();
            // Builds the four row groups before any reply arrives, so DisplayDataOnScreen can
            // index them from the first call onward.
            CreateParameterArray();
        }

        /// <summary>
        /// this function will create parameter arraylist
        /// </summary>
        private void CreateParameterArray()
        {
            // Builds the groups in a fixed order: [0] fuel with one row, [1] two rows, [2] weight
            // with one row, [3] TTL with no rows. Each value starts as the localised
            // not-applicable text.
            VehicleData objVehicleData = null;

            // Calling this again reuses the existing collection and empties it, so bindings to
            // VehicleDataList stay attached.
            if (VehicleDataList == null)
            {
                VehicleDataList = new ObservableCollection<VehicleData>();
            }
            else
            {
                VehicleDataList.Clear();
            }

            // Row titles, names and units come from localisation keys through ProvideValue, so the
            // screen text follows the current language.
            objVehicleData = new VehicleData
            {
                v_title = "feul_con_can11".ProvideValue()
            };

            if (objVehicleData.VehicleDataItemList == null)
            {
                objVehicleData.VehicleDataItemList = new ObservableCollection<VehicleDataItem>();
            }
            else
            {
                objVehicleData.VehicleDataItemList.Clear();
            }

            objVehicleData.VehicleDataItemList.Add(new VehicleDataItem()
            {
                v_item_name = "feul_con".ProvideValue(),
                v_group_Id = 1,
                v_image_id = "fuel_consumption",
                v_item_value = "not_applicable".ProvideValue(),
                is_separator = false
            });

            VehicleDataList.Add(objVehicleData);

            objVehicleData = new VehicleData
            {
                v_title = "eec_can21".ProvideValue()
            };

            if (objVehicleData.VehicleDataItemList == null)
            {
                objVehicleData.VehicleDataItemList = new ObservableCollection<VehicleDataItem>();
            }
            else
            {
                objVehicleData.VehicleDataItemList.Clear();
            }

            // Index 0 of this group shows the accelerator pedal value and index 1 the engine load,
            // as set in DisplayDataOnScreen.
            objVehicleData.VehicleDataItemList.Add(new VehicleDataItem()
            {
                v_item_name = "actual_engine".ProvideValue(),
                v_group_Id = 1,
                v_image_id = "actual_engine",
                v_item_value = "not_applicable".ProvideValue(),
                is_separator = true
            });
            objVehicleData.VehicleDataItemList.Add(new VehicleDataItem()
            {
                v_item_name = "eng_sp".ProvideValue(),
                v_group_Id = 1,
                v_image_id = "engine_speed",
                v_item_value = "not_applicable".ProvideValue(),
                is_separator = false,
            });

            VehicleDataList.Add(objVehicleData);

            objVehicleData = new VehicleData
            {
                v_title = "cvw_can3".ProvideValue()
            };

            objVehicleData.VehicleDataItemList.Add(new VehicleDataItem()
            {
                v_item_name = "vehicle_weight1".ProvideValue(),
                v_group_Id = 1,
                v_image_id = "vehicle_weight",
                v_item_value = "not_applicable".ProvideValue(),
                is_separator = false
            });

            VehicleDataList.Add(objVehicleData);

            // The TTL group starts empty; its rows are created only once four TTL replies have
            // been decoded.
            objVehicleData = new VehicleData
            {
                v_title = "fms_tell_can4".ProvideValue()
            };

            if (objVehicleData.VehicleDataItemList == null)
            {
                objVehicleData.VehicleDataItemList = new ObservableCollection<VehicleDataItem>();
            }
            else
            {
                objVehicleData.VehicleDataItemList.Clear();
            }
            VehicleDataList.Add(objVehicleData);

            foreach (var items in VehicleDataList)
            {
                // Only the group whose title contains the localised TTL title is flagged; this
                // match uses the same localised text the title was built from.
                if (items.v_title.Contains("fms_tell_can4".ProvideValue()))
                {
                    items.is_having_four = true;
                }
                else
                {
                    items.is_having_four = false;
                }
                // Every group starts in the NOT_EXECUTE state, and each row copies its group's
                // flags; the TTL group has no rows yet, so nothing is copied there.
                items.can_four_result = (int)can_four_response.NOT_EXECUTE;

                for (int j = 0; j < items.VehicleDataItemList.Count; j++)
                {
                    items.VehicleDataItemList[j].is_having_four = items.is_having_four;
                    items.VehicleDataItemList[j].can_four_result = items.can_four_result;
                }
            }
        }


        /// <summary>
        /// Refreshes all row values from the accumulated parameters after any single reply; it is
        /// called once per handled reply, so a full cycle redraws several times.
        /// </summary>
        public void DisplayDataOnScreen(QUARIREXCounterParameters quarirexCounterParameters)
        {
            try
            {
                // Returns before touching any row when no parameters are passed.
                if (quarirexCounterParameters == null)
                {
                    return;
                }
                {
                    // Fuel consumption & vehicle distance
                    currentOdometer = 0;
                    // TryParse leaves 0 when the text is null or not a number, as on the first
                    // fuel reply of a session, before any distance has been read.
                    double.TryParse(quarirexCounterParameters.HighResolutionTotalVehicleDistance, out currentOdometer);

                    currentFuel = 0;
                    double.TryParse(quarirexCounterParameters.FuelConsumption, out currentFuel);

                    // This exact text and zero are both treated as "no reading", and so is a
                    // distance not read yet: the fuel reply comes before the distance reply.
                    if (currentFuel.ToString().Equals("4294967.295", StringComparison.OrdinalIgnoreCase) || currentFuel == 0 || currentOdometer == 0)
                    {
                        // With no stored previous readings and 1200 fuel against 400000 distance,
                        // the next branch shows 1200 / 400000 * 100 = 0.3; this branch shows not
                        // applicable instead whenever a value is missing.
                        VehicleDataList[0].VehicleDataItemList[0].v_item_value = "not_applicable".ProvideValue();
                    }
                    else if (string.IsNullOrWhiteSpace(PreferencesUtil.FUEL_CONSUMPTION_LAST) && string.IsNullOrWhiteSpace(PreferencesUtil.ODOMETER_LAST))
                    {
                        // first calculation
                        double fc = (currentFuel / currentOdometer) * 100;
                        // The value is formatted with one decimal place, followed by the localised
                        // litre unit.
                        VehicleDataList[0].VehicleDataItemList[0].v_item_value = string.Format("{0:F1}", fc) + " " + "mppdr_unit_litre".ProvideValue();
                    }
                    else
                    {
                        // Previous readings come from the last call that had a non-zero distance;
                        // parse failures leave them at 0.
                        lastFuel = lastOdometer = 0;
                        double.TryParse(PreferencesUtil.FUEL_CONSUMPTION_LAST, out lastFuel);
                        double.TryParse(PreferencesUtil.ODOMETER_LAST, out lastOdometer);

                        // With no distance change since the stored reading, the delta would divide
                        // by zero, so the total ratio is shown instead.
                        if (currentOdometer - lastOdometer == 0)
                        {
                            double fc = (currentFuel / currentOdometer) * 100;
                            VehicleDataList[0].VehicleDataItemList[0].v_item_value = string.Format("{0:F1}", fc) + " " + "mppdr_unit_litre".ProvideValue();
                        }
                        else
                        {
                            // For example, stored 1150 and 399900 with current 1200 and 400000
                            // give (50 / 100) * 100 = 50.0.
                            double fc = ((currentFuel - lastFuel) / (currentOdometer - lastOdometer)) * 100;
                            VehicleDataList[0].VehicleDataItemList[0].v_item_value = string.Format("{0:F1}", fc) + " " + "mppdr_unit_litre".ProvideValue();
                        }
                    }

                    // set last values, once the distance has been read, so that no zero distance
                    // is kept as the previous reading
                    if (currentOdometer != 0)
                    {
                        PreferencesUtil.FUEL_CONSUMPTION_LAST = currentFuel + "";
                        PreferencesUtil.ODOMETER_LAST = currentOdometer + "";
                    }
                }

                {
                    // acceleration
                    if (quarirexCounterParameters.AcceleratorPedal == null || quarirexCounterParameters.AcceleratorPedal.Equals(""))
                    {
                        // Null or empty text shows not applicable; otherwise the value is shown as
                        // given, followed by the localised percentage unit.
                        VehicleDataList[1].VehicleDataItemList[0].v_item_value = "not_applicable".ProvideValue();
                    }
                    else
                    {
                        VehicleDataList[1].VehicleDataItemList[0].v_item_value = quarirexCounterParameters.AcceleratorPedal + " " + "mppdr_unit_percentage".ProvideValue();
                    }
                }

                {
                    // engine load
                    if (quarirexCounterParameters.EnginePercentLoad == null || quarirexCounterParameters.EnginePercentLoad.Equals(""))
                    {
                        VehicleDataList[1].VehicleDataItemList[1].v_item_value = "not_applicable".ProvideValue();
                    }
                    else
                    {
                        VehicleDataList[1].VehicleDataItemList[1].v_item_value = quarirexCounterParameters.EnginePercentLoad + " " + "mppdr_unit_percentage".ProvideValue();
                    }
                }

                {
                    // vehicle weight
                    if (quarirexCounterParameters.CombinationVehicleWeight == null || quarirexCounterParameters.CombinationVehicleWeight.Equals("") || quarirexCounterParameters.CombinationVehicleWeight.Contains("655.4"))
                    {
                        // Text that contains "655.4" is treated like a missing value and shows not
                        // applicable.
                        VehicleDataList[2].VehicleDataItemList[0].v_item_value = "not_applicable".ProvideValue();
                    }
                    else
                    {
                        VehicleDataList[2].VehicleDataItemList[0].v_item_value = quarirexCounterParameters.CombinationVehicleWeight + " " + "mppdr_unit_weight".ProvideValue();
                    }
                }

                // This is the same list object as quarirexCounterParameters.TtlData. The Clear calls
                // below also empty it there, so the same parts are not processed again on the next
                // display.
                ttlRawData = quarirexCounterParameters.TtlData;

                // The TTL rows and the list rebuild are queued to the UI thread; the separator
                // loop after this block runs at once on the calling thread without waiting for it.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // ttl data
                    if (ttlRawData != null)
                    {
                        // Counts distinct raw replies: four distinct ones are decoded, while a
                        // repeated reply among them switches to the no-data row.
                        HashSet<string> objSet = new HashSet<string>();
                        objSet.AddRange(ttlRawData.ToArray());
                        if (objSet.Count == 4)
                        {
                            // Clearing the raw list here also clears the shared TtlData list, so a
                            // later display without a new TTL round skips this block.
                            List<TTLData> listTtlData = Util.Can3Cal(ttlRawData);

                            ttlRawData.Clear();

                            // Passes the decoded entries through a LinkedHashSet and back, so
                            // entries the set treats as equal appear only once.
                            LinkedHashSet<TTLData> objList = new LinkedHashSet<TTLData>();
                            objList.AddRange(listTtlData);

                            listTtlData.Clear();
                            listTtlData.AddRange(objList);

                            int insert_index = 0;
                            int each_item = 0;
                            foreach (var item in listTtlData)
                            {
                                VehicleDataItem objVehicleDataItem = new VehicleDataItem();
                                objVehicleDataItem.v_group_Id = 1;
                                objVehicleDataItem.v_image_id = "fuel_consumption";
                                objVehicleDataItem.v_item_value = "";
                                // The row name is a localisation key built from the block id and
                                // TTL number in lower case, so each decoded pair needs a matching
                                // key.
                                var name = ("block_" + item.BlockId + "_" + item.TtlNumber).ToLower();
                                objVehicleDataItem.v_item_name = name.ProvideValue();
                                objVehicleDataItem.v_item_value = item.TtlStatus;
                                objVehicleDataItem.is_having_four = true;
                                objVehicleDataItem.UpdateButtonColor();
                                // Every row except the last gets a separator.
                                if (each_item < listTtlData.Count - 1)
                                {
                                    objVehicleDataItem.is_separator = true;
                                }
                                else
                                {
                                    objVehicleDataItem.is_separator = false;
                                }
                                // The first pass appends rows, while later passes overwrite them
                                // by position, so the row count is fixed by the first decode.
                                if (firstPass == -1)
                                {
                                    VehicleDataList[3].VehicleDataItemList.Add(objVehicleDataItem);
                                }
                                else
                                {
                                    VehicleDataList[3].VehicleDataItemList[insert_index] = objVehicleDataItem;
                                }
                                insert_index++;
                                each_item++;
                            }

                            // With no decoded rows, an extra information row is added.
                            if (VehicleDataList[3].VehicleDataItemList.Count == 0)
                            {
                                VehicleDataItem objVehicleDataItem = new VehicleDataItem();
                                objVehicleDataItem.v_group_Id = 1;
                                objVehicleDataItem.v_image_id = "fuel_consumption";
                                // This information row is also added or overwritten at
                                // insert_index, which is 0 here because no decoded rows were
                                // placed.
                                objVehicleDataItem.v_item_value = "INFO";
                                objVehicleDataItem.v_item_name = "ttl_green_msg".ProvideValue();
                                objVehicleDataItem.is_having_four = true;
                                objVehicleDataItem.is_separator = false;
                                objVehicleDataItem.UpdateButtonColor();
                                if (firstPass == -1)
                                {
                                    VehicleDataList[3].VehicleDataItemList.Add(objVehicleDataItem);
                                }
                                else
                                {
                                    VehicleDataList[3].VehicleDataItemList[insert_index] = objVehicleDataItem;
                                }

                            }
                            // Later TTL rounds overwrite rows in place instead of appending.
                            firstPass = 1;
                        }
                        else if (objSet.Count < ttlRawData.Count)
                        {
                            // The raw replies are discarded and a single OFF row with the no-data
                            // text takes the first position.
                            ttlRawData.Clear();
                            VehicleDataItem objVehicleDataItem = new VehicleDataItem();
                            objVehicleDataItem.v_group_Id = 1;
                            objVehicleDataItem.v_image_id = "fuel_consumption";
                            objVehicleDataItem.v_item_value = "OFF";
                            objVehicleDataItem.v_item_name = "ttl_no_data".ProvideValue();
                            objVehicleDataItem.is_separator = false;
                            objVehicleDataItem.is_having_four = true;
                            objVehicleDataItem.UpdateButtonColor();
                            if (firstPass == -1)
                            {
                                VehicleDataList[3].VehicleDataItemList.Add(objVehicleDataItem);
                            }
                            else if (VehicleDataList[3].VehicleDataItemList.Count >= 1)
                            {
                                VehicleDataList[3].VehicleDataItemList[0] = objVehicleDataItem;
                            }
                            // When more rows were present, rows are removed and firstPass goes
                            // back to -1, so the next decode appends rows again.
                            if (VehicleDataList[3].VehicleDataItemList.Count > 1)
                            {
                                for (int i = 0; i < VehicleDataList[3].VehicleDataItemList.Count; i++)
                                {
                                    VehicleDataList[3].VehicleDataItemList.RemoveAt(i);
                                }
                                firstPass = -1;
                            }
                            else
                            {
                                firstPass = 1;
                            }
                        }
                    }

                    // Clears and re-adds the same groups in the same order through a
                    // LinkedHashSet; the reset and add notifications make bound views refresh
                    // their rows.
                    LinkedHashSet<VehicleData> objListTagData = new LinkedHashSet<VehicleData>();
                    objListTagData.AddRange(VehicleDataList.ToList());
                    VehicleDataList.Clear();
                    for (int i = 0; i < objListTagData.Count; i++)
                    {
                        VehicleDataList.Add(objListTagData.ElementAt(i));
                    }
                });
                // Clears the separator flag on the last row of each group, so no group ends with a
                // separator line.
                foreach (var items in VehicleDataList)
                {
                    if (items.VehicleDataItemList != null && items.VehicleDataItemList.Count > 0 && items.VehicleDataItemList.Last() != null)
                    {
                        items.VehicleDataItemList.Last().is_separator = false;

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the request cycle by setting the reply mode to NULL, and the
                // exception is logged.
                App.RMode = ReplyMode.NULL;
                ConsoleManager.WriteLine(string.Format("{0}", ex));
            }
        }

        /// <summary>
        /// Each flag is set to FOUND when the configuration reply contains either its PGN constant
        /// or its response code, compared case-insensitively. Every flag is first reset to the
        /// enum's zero value, so a request missing from this reply loses any earlier state.
        /// </summary>
        private void ValidateCommandConfigured(string replyData)
        {
            IS_CAN_PGN_FUEL = IS_CAN_PGN_EEC = IS_CAN_PGN_TTL = IS_CAN_PGN_WEIGHT = IS_CAN_PGN_DISTANCE = 0;

            if (replyData.IndexOf(DTCOConstants.CAN_PGN_FUEL_CONSUMPTION, StringComparison.InvariantCultureIgnoreCase) != -1
               || replyData.IndexOf(DTCOConstants.RESPONSE_VEHICLE_CAN_1, StringComparison.InvariantCultureIgnoreCase) != -1)
            {
                IS_CAN_PGN_FUEL = COMMAND_CONFIG.FOUND;
            }

            if (replyData.IndexOf(DTCOConstants.CAN_PGN_EEC, StringComparison.InvariantCultureIgnoreCase) != -1
               || replyData.IndexOf(DTCOConstants.RESPONSE_VEHICLE_CAN_2, StringComparison.InvariantCultureIgnoreCase) != -1)
            {
                IS_CAN_PGN_EEC = COMMAND_CONFIG.FOUND;
            }

            if (replyData.IndexOf(DTCOConstants.CAN_PGN_TTL, StringComparison.InvariantCultureIgnoreCase) != -1
               || replyData.IndexOf(DTCOConstants.RESPONSE_VEHICLE_CAN_3, StringComparison.InvariantCultureIgnoreCase) != -1)
            {
                IS_CAN_PGN_TTL = COMMAND_CONFIG.FOUND;
            }

            if (replyData.IndexOf(DTCOConstants.CAN_PGN_VEHICLE_WEIGHT, StringComparison.InvariantCultureIgnoreCase) != -1
               || replyData.IndexOf(DTCOConstants.RESPONSE_VEHICLE_CAN_4, StringComparison.InvariantCultureIgnoreCase) != -1)
            {
                IS_CAN_PGN_WEIGHT = COMMAND_CONFIG.FOUND;
            }

            if (replyData.IndexOf(DTCOConstants.CAN_PGN_VEHICLE_DISTANCE, StringComparison.InvariantCultureIgnoreCase) != -1
               || replyData.IndexOf(DTCOConstants.RESOPNSE_HIGH_RES_VEH_DIS, StringComparison.InvariantCultureIgnoreCase) != -1)
            {
                IS_CAN_PGN_DISTANCE = COMMAND_CONFIG.FOUND;
            }

            // The distance request is marked FOUND whatever the reply contains, so it always takes
            // part in the cycle.
            IS_CAN_PGN_DISTANCE = COMMAND_CONFIG.FOUND;
        }

        /// <summary>
        /// Sends only the first pending request, in the order fuel, EEC, TTL, weight, distance; the
        /// reply handler marks it EXECUTED and calls this again, which walks the chain one request
        /// per reply.
        /// </summary>
        private void ExecuteConfiguredCommand()
        {
            if (App.SlClient == null)
                return;
            if (IS_CAN_PGN_FUEL != COMMAND_CONFIG.NOT_FOUND && IS_CAN_PGN_FUEL != COMMAND_CONFIG.EXECUTED)
            {
                if (App.SlClient != null)
                {
                    // Each request is the command constant converted from hex to bytes, wrapped by
                    // KlineRequest and sent at HIGH resend priority.
                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_VEHICLE_CAN_1)), (int)ResendPriorityID.HIGH);
                }
            }
            else if (IS_CAN_PGN_EEC != COMMAND_CONFIG.NOT_FOUND && IS_CAN_PGN_EEC != COMMAND_CONFIG.EXECUTED)
            {
                if (App.SlClient != null)
                {
                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_VEHICLE_CAN_2)), (int)ResendPriorityID.HIGH);
                }
            }
            else if (IS_CAN_PGN_TTL != COMMAND_CONFIG.NOT_FOUND && IS_CAN_PGN_TTL != COMMAND_CONFIG.EXECUTED)
            {
                if (App.SlClient != null)
                {
                    // TTL stays FOUND until four replies arrive, and by then the requests before
                    // it are EXECUTED, so this command is sent up to four times per round.
                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_VEHICLE_CAN_3)), (int)ResendPriorityID.HIGH);
                }
            }
            else if (IS_CAN_PGN_WEIGHT != COMMAND_CONFIG.NOT_FOUND && IS_CAN_PGN_WEIGHT != COMMAND_CONFIG.EXECUTED)
            {
                if (App.SlClient != null)
                {
                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_VEHICLE_CAN_4)), (int)ResendPriorityID.HIGH);
                }
            }
            else if (IS_CAN_PGN_DISTANCE != COMMAND_CONFIG.NOT_FOUND && IS_CAN_PGN_DISTANCE != COMMAND_CONFIG.EXECUTED)
            {
                if (App.SlClient != null)
                {
                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_HIGH_RES_VEH_DIS)), (int)ResendPriorityID.HIGH);
                }
            }
            else if (IS_CAN_PGN_FUEL != COMMAND_CONFIG.FOUND && IS_CAN_PGN_EEC != COMMAND_CONFIG.FOUND && IS_CAN_PGN_TTL != COMMAND_CONFIG.FOUND && IS_CAN_PGN_WEIGHT != COMMAND_CONFIG.FOUND && IS_CAN_PGN_DISTANCE != COMMAND_CONFIG.FOUND)
            {
                // Reached when no flag is FOUND, once every request is EXECUTED or NOT_FOUND;
                // setting NULL stops Receive from handling further data replies.
                App.RMode = ReplyMode.NULL;
            }
        }

        public void Busy(ZensaVioClient client, ZensaVioMessage msg)
        {
            ConsoleManager.WriteLine("VehicleDataViewModel - Busy");
            UpdateZensavioIcon(true);
        }

        public void ConnectionEstablished(ZensaVioClient client)
        {
            ConsoleManager.WriteLine("VehicleDataViewModel - ConnectionEstablished");
            UpdateZensavioIcon(true);
        }

        public void ConnectionFailed(ZensaVioClient client)
        {
            // Both connection failure and connection loss set the view-model number to 1 and show
            // the device icon as disconnected.
            App.veiwModelNumber = 1;
            UpdateZensavioIcon(false);
        }

        public void ConnectionLost(ZensaVioClient client)
        {
            App.veiwModelNumber = 1;
            UpdateZensavioIcon(false);
        }

        public void Error(ZensaVioClient client, ZensaVioError mSLError)
        {
            HideLoading();
            ConsoleManager.WriteLine(string.Format("Error - {0}", mSLError.Code));
            // Before the configuration reply, errors restart fetching while the shared count is
            // below 3: from 0, three errors retry and a fourth goes to OnBaseError.
            if (!firstCommandReceive && App.retryCount < 3)
            { 
                App.retryCount++;
                StartFetching();
            }
            else
            {
                OnBaseError(client, mSLError);
            }
        }

        public async void Receive(ZensaVioClient client, ZensaVioMessage msg)
        {
            // Removes the first 10 and last 2 hex characters and keeps the middle; a message
            // shorter than 12 characters makes Substring throw.
            var replyRawData = msg.ToHexString();
            replyRawData = replyRawData.Substring(10, replyRawData.Length - 10 - 2);
            ConsoleManager.WriteLine("RMode : " + App.RMode + " ReplyData : " + replyRawData + " firstCommandReceive " + firstCommandReceive);
            msg.GetInterface();

            // The reply code sits at characters 2 to 5 of the trimmed text; the length check keeps
            // Substring from throwing on short replies.
            if (!firstCommandReceive && (replyRawData.Length >= 6) && (replyRawData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_VEHICLE_CAN_CONFIG)))
            {
                App.retryCount = 0;
                App.RMode = ReplyMode.VEHICLEDATAMODE;
                firstCommandReceive = true;
            }


            // Any reply before the configuration answer counts a retry and schedules another
            // configuration request after one second. Once the count is above 3, the session is
            // closed with the reconnect flag set instead.
            if (!firstCommandReceive)
            {
                // From a count of 0, the first three early replies each schedule a new request and
                // the fourth closes the session.
                App.retryCount++;
                if (App.retryCount > 3)
                {
                    App.retryCount = 0;
                    App.IsReconnect = true;
                    App.SlClient.ForceCloseSession();
                    return;
                }
                else
                {
                    ConsoleManager.WriteLine("Wait for 1 sec...");
                    // The delayed StartFetching runs in a continuation without the captured
                    // context, so it is not on the UI thread.
                    await Task.Delay(1000).ContinueWith(t =>
                    {
                        StartFetching();
                    }).ConfigureAwait(false);
                }
            }
            else if(replyRawData.Equals("7E"))
            {
                App.retryCount++;
                if (App.retryCount > 3)
                {
                    App.retryCount = 0;
                    App.IsReconnect = true;
                    App.SlClient.ForceCloseSession();
                }
                else
                {
                    OnSendCommand(CommandResend.iface, CommandResend.command, CommandResend.configRequestType, CommandResend.priority);
                }
            }
            else
            {
                // Any real reply resets the shared retry count, so only consecutive failures reach
                // the limit.
                App.retryCount = 0;
                try
                {
                    // Data codes are handled only in vehicle-data mode; after the cycle sets the
                    // mode to NULL, later replies are ignored here.
                    if (App.RMode == ReplyMode.VEHICLEDATAMODE)
                    {
                        if (replyRawData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_VEHICLE_CAN_CONFIG))
                        {
                            ConsoleManager.WriteLine("Config Command Reply Data: " + replyRawData);
                            ConsoleManager.WriteLine("Config Command Reply Data: " + replyRawData);
                            ValidateCommandConfigured(replyRawData);
                            // The configuration reply restarts the whole chain: the flags are
                            // rebuilt and the first available request is sent.
                            ExecuteConfiguredCommand();
                        }
                        else if (replyRawData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_VEHICLE_CAN_1))
                        {
                            ConsoleManager.WriteLine("Fuel Consumption Reply Data: " + replyRawData);
                            ConsoleManager.WriteLine("Fuel Consumption Reply Data: " + replyRawData);
                            IS_CAN_PGN_FUEL = COMMAND_CONFIG.EXECUTED;
                            // Each data reply follows the same order: mark the request EXECUTED,
                            // store the decoded value, redraw, then send the next request.
                            objCounterParameters.FuelConsumption = Util.Can1Cal(replyRawData);
                            DisplayDataOnScreen(objCounterParameters);
                            ExecuteConfiguredCommand();
                        }
                        else if (replyRawData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_VEHICLE_CAN_2))
                        {
                            ConsoleManager.WriteLine("ECC Reply Data: " + replyRawData);
                            ConsoleManager.WriteLine("ECC Reply Data: " + replyRawData);
                            IS_CAN_PGN_EEC = COMMAND_CONFIG.EXECUTED;
                            List<string> arrayList = Util.Can2Cal(replyRawData);
                            // Can2Cal must return at least two values, the pedal value first and
                            // the engine load second; fewer would throw and be logged by the catch
                            // below.
                            objCounterParameters.AcceleratorPedal = arrayList[0];
                            objCounterParameters.EnginePercentLoad = arrayList[1];
                            objCounterParameters.ElectronicEngineController = arrayList[0] + "," + arrayList[1];
                            DisplayDataOnScreen(objCounterParameters);
                            ExecuteConfiguredCommand();
                        }
                        else if (replyRawData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_VEHICLE_CAN_3))
                        {
                            ConsoleManager.WriteLine("TTL Reply Data: " + replyRawData);
                            ConsoleManager.WriteLine("TTL Reply Data: " + replyRawData);
                            countCAN3Commands++;
                            ttlData.Add(replyRawData);
                            if (countCAN3Commands == 4)
                            {
                                IS_CAN_PGN_TTL = COMMAND_CONFIG.EXECUTED;
                                // A copy is handed over, so clearing ttlData for the next round
                                // does not empty the list being displayed.
                                List<string> list = new List<string>(ttlData);
                                objCounterParameters.TtlData = list;
                                countCAN3Commands = 0;
                                ttlData.Clear();
                                DisplayDataOnScreen(objCounterParameters);
                            }
                            else
                            {
                                // Keeping the flag at FOUND makes ExecuteConfiguredCommand send
                                // the TTL request again until the fourth reply.
                                IS_CAN_PGN_TTL = COMMAND_CONFIG.FOUND;
                            }
                            ExecuteConfiguredCommand();
                        }
                        else if (replyRawData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_VEHICLE_CAN_4))
                        {
                            ConsoleManager.WriteLine("Vehicle Weight Reply Data: " + replyRawData);
                            ConsoleManager.WriteLine("Vehicle Weight Reply Data: " + replyRawData);
                            IS_CAN_PGN_WEIGHT = COMMAND_CONFIG.EXECUTED;
                            objCounterParameters.CombinationVehicleWeight = Util.Can4Cal(replyRawData);
                            DisplayDataOnScreen(objCounterParameters);
                            ExecuteConfiguredCommand();
                        }
                        else if (replyRawData.Substring(2, 4).Equals(DTCOConstants.RESOPNSE_HIGH_RES_VEH_DIS))
                        {
                            ConsoleManager.WriteLine("Vehicle Distance Reply Data: " + replyRawData);
                            ConsoleManager.WriteLine("Vehicle Distance Reply Data: " + replyRawData);
                            IS_CAN_PGN_DISTANCE = COMMAND_CONFIG.EXECUTED;
                            // The distance is stored for the fuel calculation; its own display
                            // comes from the same shared object on the next redraw.
                            objCounterParameters.HighResolutionTotalVehicleDistance = Util.GetHighResDistance(replyRawData);
                            DisplayDataOnScreen(objCounterParameters);
                            ExecuteConfiguredCommand();
                        }
                    }
                }
                catch (Exception ex)
                {
                    ConsoleManager.WriteLine(string.Format("{0}", ex));
                }
            }
        }

        public void SessionClosed(ZensaVioClient client)
        {
            // Hiding the loading indicator is posted to the UI thread here, while SessionOpened
            // calls it directly.
            Device.BeginInvokeOnMainThread(() => { HideLoading(); });
            UpdateZensavioIcon(false);
        }

        public void SessionOpened(ZensaVioClient client, int id)
        {
            HideLoading();
            UpdateZensavioIcon(true);
            // A new session has to receive the configuration reply again before data replies are
            // handled.
            firstCommandReceive = false;
            StartFetching();
        }

        public override void StartFetching()
        {
            try
            {
                // Sets vehicle-data mode before sending, so the configuration reply is handled
                // when it arrives; when no client exists, nothing is sent.
                App.RMode = ReplyMode.VEHICLEDATAMODE;
                if (App.SlClient != null)
                {
                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_VEHICLE_CAN_CONFIG)), (int)ResendPriorityID.HIGH);
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine(string.Format("{0}", ex));
            }
        }

        public override void StopFetching()
        {
        }
    }
}
