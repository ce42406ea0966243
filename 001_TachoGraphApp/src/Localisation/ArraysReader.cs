/*
 * Loads named string arrays from an embedded XML resource into static lists, then reads a second
 * embedded resource of flag entries, and turns those lists into sorted model lists.
 * ReadArraysResources must run before any getter. It finds each string-array element under the
 * root and hands it to RelateProperNode, which picks a Fill method by the element's first
 * attribute value, and each Fill method replaces its list with the element's item texts. The
 * getters pair the parallel lists by index, so the i-th entry of each country or region list
 * describes one item. Every method catches its own exceptions, so a getter called on unloaded or
 * mismatched lists returns an empty list or null instead of throwing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using TachoGraphApp.Models;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Localisation
{
    /// <summary>
    /// Preserve with AllMembers keeps the linker from stripping any member of this class.
    /// </summary>
    [Preserve (AllMembers = true)]
    public class ArraysReader
    {
        #region Variables

        /// <summary>
        /// Name of the elements under the root that each hold one named array; the array's name is
        /// read from the element's first attribute.
        /// </summary>
        private const string StartArrayNode = "string-array";
        /// <summary>
        /// Name of the child elements holding one value each, used both inside a string-array and
        /// directly under the root of the flags resource.
        /// </summary>
        private const string ElementItem = "item";

        /// <summary>
        /// The region lists are index-aligned: RegionNames[i], RegionCodes[i] and RegionHex[i]
        /// describe the same region, and GetSpainRegionList relies on that pairing. Each stays null
        /// until its array is read.
        /// </summary>
        public static List<string> RegionNames;
        public static List<string> RegionCodes;
        public static List<string> RegionHex;

        /// <summary>
        /// The country lists (names, codes, hex) and CountryFlags are index-aligned in the same
        /// way; CountryFlags comes from a separate resource but must list its entries in the same
        /// order as Countries.
        /// </summary>
        static List<string> Countries;
        public static List<string> CountryCode;
        static List<string> CountryHex;

        static List<string> CountryFlags;

        /// <summary>
        /// Integer values parsed from the WorkingTimeCount array, wrapped into models by
        /// GetWorkingTimeCount.
        /// </summary>
        static List<int> WorkingTimeCount;

        static List<string> FaultDataArray;

        #endregion

        #region Methods
        /// <summary>
        /// All state and methods are static, so an instance carries nothing.
        /// </summary>
        public ArraysReader()
        {
        }

        /// <summary>
        /// Fills all static lists in one call. If the resource is missing, the stream is null,
        /// StreamReader throws and the catch returns before the flags are read; an empty resource
        /// skips the arrays but still reads the flags. A root with no string-array children leaves
        /// every array list null.
        /// </summary>
        public static void ReadArraysResources()
        {
            try
            {
                Stream stream = typeof(ArraysReader).GetTypeInfo()
                                                    .Assembly.GetManifestResourceStream("TachoGraphApp.XML.arrays.xml");

                string text = "";
                using (var reader = new StreamReader(stream))
                {
                    text = reader.ReadToEnd();
                }

                if(!string.IsNullOrEmpty(text))
                {
                    XmlDocument document = new XmlDocument();
                    document.LoadXml(text);

                    XmlElement root = document.DocumentElement;
                    if (root == null)
                        return;
                    XmlNodeList groupNodes = root.SelectNodes(StartArrayNode);

                    if (groupNodes == null)
                        return;

                    foreach (XmlNode groupNode in groupNodes)
                    {
                        // A later array with the same name replaces an earlier one, since each
                        // Fill method builds a new list.
                        RelateProperNode(groupNode);
                    }
                }

                // Runs after the arrays so both sets of lists load together; an exception while
                // reading the arrays skips it.
                ReadCountryFlagsArray();
            }
            catch (Exception e)
            {
                return;
            }
        }

        /// <summary>
        /// Reads item elements that sit directly under the root of the flags resource, one flag
        /// source per country. A failure before the list is created leaves CountryFlags as it was,
        /// possibly null.
        /// </summary>
        static void ReadCountryFlagsArray()
        {
            try
            {
                Stream stream = typeof(ArraysReader).GetTypeInfo()
                                                    .Assembly.GetManifestResourceStream("TachoGraphApp.XML.countryflags.xml");

                string text = "";
                using (var reader = new StreamReader(stream))
                {
                    text = reader.ReadToEnd();
                }

                if (!string.IsNullOrEmpty(text))
                {
                    XmlDocument document = new XmlDocument();
                    document.LoadXml(text);

                    XmlElement root = document.DocumentElement;
                    if (root == null)
                        return;
                    XmlNodeList groupNodes = root.SelectNodes(ElementItem);

                    if (groupNodes == null)
                        return;

                    // A new list on each load, so reading again replaces the flags rather than
                    // appending to them.
                    CountryFlags = new List<string>();
                    foreach (XmlNode groupNode in groupNodes)
                    {
                        CountryFlags.Add(Convert.ToString(groupNode.InnerText));
                    }
                }
            }
            catch (Exception e)
            {
                return;
            }
        }

        /// <summary>
        /// Zips the four country lists by index into models and sorts them by CountryName. The loop
        /// count comes from Countries, so each other list must hold at least as many entries; a
        /// null or shorter list throws, and the catch returns an empty list. Example: 3 countries
        /// but 2 flags makes i = 2 throw, and the caller gets an empty list.
        /// </summary>
        public static List<CountriesListModel> GetCountriesList()
        {
            List<CountriesListModel> countryList = new List<CountriesListModel>();
            try
            {
                // An empty list skips the build and returns an empty result; a null list throws
                // here instead, with the same result.
                if (Countries.Count > 0 && CountryCode.Count > 0 && CountryFlags.Count > 0)
                {
                    int count = Countries.Count;
                    for (int i = 0; i < count; i++)
                    {
                        countryList.Add(
                            new CountriesListModel
                            {
                                CountryHex = CountryHex[i],
                                CountryCode = CountryCode[i],
                                CountryName = Countries[i],
                                FlagSource = CountryFlags[i],
                            }
                        );
                    }

                    // We've a list of Country Name or Codes. We need to order it
                    countryList = countryList.OrderBy(o => o.CountryName).ToList();
                }
            }
            catch(Exception e)
            {
                countryList = new List<CountriesListModel>();
            }

            return countryList;
        }

        /// <summary>
        /// Same pairing and sorting as GetCountriesList, copied into an ObservableCollection so a
        /// bound view sees later adds and removals. On failure the collection is replaced by a new
        /// empty one, dropping any models already added.
        /// </summary>
        public static ObservableCollection<CountriesListModel> GetCountriesObservableCollection()
        {
            ObservableCollection<CountriesListModel> countryObservableCollection =
                new ObservableCollection<CountriesListModel>();

            List<CountriesListModel> countryList = new List<CountriesListModel>();
            try
            {
                if (Countries.Count > 0 && CountryCode.Count > 0 && CountryFlags.Count > 0)
                {
                    int count = Countries.Count;
                    for (int i = 0; i < count; i++)
                    {
                        countryList.Add(
                            new CountriesListModel
                            {
                                CountryHex = CountryHex[i],
                                CountryCode = CountryCode[i],
                                CountryName = Countries[i],
                                FlagSource = CountryFlags[i],
                            }
                        );
                    }

                    // We've a list of Country Name or Codes. We need to order it
                    countryList = countryList.OrderBy(o => o.CountryName).ToList();

                    // Adding in sorted order keeps the collection ordered by name.
                    foreach (CountriesListModel model in countryList)
                    {
                        countryObservableCollection.Add(model);
                    }
                }
            }
            catch (Exception e)
            {
                countryObservableCollection = new ObservableCollection<CountriesListModel>();
            }

            return countryObservableCollection;
        }

        /// <summary>
        /// Pairs region codes, names and hex values by index and sorts by RegionName. The count
        /// comes from RegionCodes, so RegionNames and RegionHex must be at least as long; a null or
        /// shorter list ends in an empty result.
        /// </summary>
        public static List<RegionListModel> GetSpainRegionList()
        {
            List<RegionListModel> spainList = new List<RegionListModel>();
            try
            {
                if (RegionCodes.Count > 0 && RegionNames.Count > 0 && RegionHex.Count > 0)   
                {
                    int count = RegionCodes.Count;
                    for(int i = 0; i < count; i++)
                    {
                        spainList.Add(
                            new RegionListModel
                            {
                                RegionCode = RegionCodes[i],
                                RegionName = RegionNames[i],
                                RegionHex = RegionHex[i],
                            }
                        );
                    }

                    // We've a list of Region Names or Codes. We need to order it
                    spainList = spainList.OrderBy(o => o.RegionName).ToList();
                }
            }
            catch (Exception e)
            {
                spainList = new List<RegionListModel>();
            }

            return spainList;
        }

        /// <summary>
        /// Returns null, not an empty list, when the array was never read or has no items. Each
        /// value v becomes WorkingTimeCountModel(v, v.ToString(), true), so 15 becomes (15, "15",
        /// true).
        /// </summary>
        public static List<WorkingTimeCountModel> GetWorkingTimeCount()
        {
            try
            {
                if (WorkingTimeCount == null)
                    return null;
                if (WorkingTimeCount.Count <= 0)
                    return null;

                List<WorkingTimeCountModel> newList = new List<WorkingTimeCountModel>();

                foreach (int val in WorkingTimeCount)
                {
                    newList.Add(new WorkingTimeCountModel(val, val.ToString(), true));
                }

                return newList;
            }
            catch (Exception e)
            {
                return null;
            }

        }

        public static List<string> GetFaultDataList()
        {
            try
            {
                if (FaultDataArray == null)
                    return null;
                if (FaultDataArray.Count <= 0)
                    return null;

                List<string> newList = new List<string>();

                foreach (string s in FaultDataArray)
                {
                    string element = s.Replace("@string/", string.Empty);
                    newList.Add(element);
                }

                return newList;
            }
            catch (Exception e)
            {
                return null;
            }

        }

        /// <summary>
        /// Dispatches on the value of the node's first attribute, so the name attribute must come
        /// first on each string-array element. Unknown names are ignored, and a node whose first
        /// attribute can't be read is skipped by the catch.
        /// </summary>
        static void RelateProperNode(XmlNode xNode)
        {
            try
            {
                string name = xNode.Attributes[0].Value;

                switch (name)
                {
                    case "region_names":
                        FillRegionNamesList(xNode);
                        break;
                    case "region_codes":
                        FillRegionCodeList(xNode);
                        break;
                    case "region_hex":
                        FillRegionHexList(xNode);
                        break;
                    case "countries":
                        FillCountriesList(xNode);
                        break;
                    case "country_code":
                        FillCountryCodeList(xNode);
                        break;
                    case "countries_hex":
                        FillCountryHexList(xNode);
                        break;
                    case "WorkingTimeCount":
                        FillWorkingTimeCount(xNode);
                        break;
                    case "fault_data":
                        FillFaultDataList(xNode);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                return;
            }
        }

        /// <summary>
        /// The list is replaced by a new one and filled with the item texts in document order, so a
        /// duplicated array name keeps only its last occurrence.
        /// </summary>
        static void FillRegionNamesList(XmlNode xNode)
        {
            try
            {
                XmlNodeList itemNodes = xNode.SelectNodes(ElementItem);
                RegionNames = new List<string>();
                foreach (XmlNode itemNode in itemNodes)
                {
                    RegionNames.Add(Convert.ToString(itemNode.InnerText));
                }
            }
            catch (Exception e)
            {
                return;
            }
        }

        /// <summary>
        /// Region codes, kept in the same order as RegionNames.
        /// </summary>
        static void FillRegionCodeList(XmlNode xNode)
        {
            try
            {
                XmlNodeList itemNodes = xNode.SelectNodes(ElementItem);
                RegionCodes = new List<string>();
                foreach (XmlNode itemNode in itemNodes)
                {
                    RegionCodes.Add(Convert.ToString(itemNode.InnerText));
                }
            }
            catch (Exception e)
            {
                return;
            }
        }

        static void FillRegionHexList(XmlNode xNode)
        {
            try
            {
                XmlNodeList itemNodes = xNode.SelectNodes(ElementItem);
                RegionHex = new List<string>();
                foreach (XmlNode itemNode in itemNodes)
                {
                    RegionHex.Add(Convert.ToString(itemNode.InnerText));
                }
            }
            catch (Exception e)
            {
                return;
            }
        }

        /// <summary>
        /// Country names, which also set the loop count in both country getters.
        /// </summary>
        static void FillCountriesList(XmlNode xNode)
        {
            try
            {
                XmlNodeList itemNodes = xNode.SelectNodes(ElementItem);
                Countries = new List<string>();
                foreach (XmlNode itemNode in itemNodes)
                {
                    Countries.Add(Convert.ToString(itemNode.InnerText));
                }
            }
            catch (Exception e)
            {
                return;
            }
        }

        static void FillCountryCodeList(XmlNode xNode)
        {
            try
            {
                XmlNodeList itemNodes = xNode.SelectNodes(ElementItem);
                CountryCode = new List<string>();
                foreach (XmlNode itemNode in itemNodes)
                {
                    CountryCode.Add(Convert.ToString(itemNode.InnerText));
                }
            }
            catch (Exception e)
            {
                return;
            }
        }

        static void FillCountryHexList(XmlNode xNode)
        {
            try
            {
                XmlNodeList itemNodes = xNode.SelectNodes(ElementItem);
                CountryHex = new List<string>();
                foreach (XmlNode itemNode in itemNodes)
                {
                    CountryHex.Add(Convert.ToString(itemNode.InnerText));
                }
            }
            catch (Exception e)
            {
                return;
            }
        }

        /// <summary>
        /// Each item text is parsed with Convert.ToInt32; a non-numeric item throws, and the catch
        /// leaves the list holding only the values parsed before it, so items "10", "x", "20" give
        /// [10].
        /// </summary>
        static void FillWorkingTimeCount(XmlNode xNode)
        {
            try
            {
                XmlNodeList itemNodes = xNode.SelectNodes(ElementItem);
                WorkingTimeCount = new List<int>();
                foreach (XmlNode itemNode in itemNodes)
                {
                    WorkingTimeCount.Add(Convert.ToInt32(itemNode.InnerText));
                }
            }
            catch (Exception e)
            {
                return;
            }
        }

        static void FillFaultDataList(XmlNode xNode)
        {
            try
            {
                XmlNodeList itemNodes = xNode.SelectNodes(ElementItem);
                FaultDataArray = new List<string>();
                foreach (XmlNode itemNode in itemNodes)
                {
                    // Stored as raw text; prefix removal happens in GetFaultDataList.
                    FaultDataArray.Add(itemNode.InnerText);
                }
            }
            catch (Exception e)
            {
                return;
            }

        }

        #endregion
    }
}
