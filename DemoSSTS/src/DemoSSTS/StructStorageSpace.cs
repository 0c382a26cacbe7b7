/*
 * Defines the XML-serializable configuration that SSTS reads from and writes to the tag: four
 * sections in a fixed object array, with numeric settings kept as strings that SSTS parses. SSTS
 * reaches the sections by index and casts them, so 0 must be general, 1 Arrhenius, 2 mean kinetics
 * and 3 bins.
 */
using System;

namespace DemoSSTS
{
    [Serializable()]
    public class Configuration
    {
        public Configuration()
        {
            Items = new object[4];
            Items[0] = new ConfigurationGeneralConf();
            Items[1] = new ConfigurationArrhenius();
            Items[2] = new ConfigurationMeanKinetics();
            Items[3] = new ConfigurationBins();

        }

        /// <summary>
        /// XmlArrayItem tells XmlSerializer which concrete types may appear in the object array, so
        /// each element is written and read back as its own type.
        /// </summary>
        [System.Xml.Serialization.XmlArray]
        [System.Xml.Serialization.XmlArrayItem(Type = typeof(ConfigurationGeneralConf))]
        [System.Xml.Serialization.XmlArrayItem(Type = typeof(ConfigurationArrhenius))]
        [System.Xml.Serialization.XmlArrayItem(Type = typeof(ConfigurationMeanKinetics))]
        [System.Xml.Serialization.XmlArrayItem(Type = typeof(ConfigurationBins))]
        public object[] Items;
    };

    public class ConfigurationGeneralConf
    {

        public string ETA;

        public string RFSensitivity;

        public string StartDelay;

        public bool StartDelayEnable;

        public bool StoreSampleTime;

        /// <summary>
        /// Follows the XmlSerializer convention: when false, StoreSampleTime is left out of the
        /// XML.
        /// </summary>
        public bool StoreSampleTimeSpecified;

        public bool EnableStartStopButton;

        public bool EnableStartStopButtonSpecified;

    };

    public class ConfigurationArrhenius
    {

        public string ShelfQ10;

        public string ShelfRefTime;

        public string ShelfThreshold;

        public bool EnableArrhenius;

        public bool EnableArrheniusSpecified;
    };

    public class ConfigurationMeanKinetics
    {

        public string EnergyActivation;

        public string MKTThreshold;

        public bool EnableMKT;

        public bool EnableMKTSpecified;
    };

    /// <summary>
    /// Bin stays null until something assigns it.
    /// </summary>
    public class ConfigurationBins
    {
        public ConfigurationBins()
        {
        }
        [System.Xml.Serialization.XmlElement(Order = 0)]
        public ConfigurationBinsBin[] Bin;
    };

    public class ConfigurationBinsBin
    {
        public ConfigurationBinsBin()
        {
        }
        // xxxSpecified = true means that the attribute is not equal to the default value
        // it means that the value must be stored into the xml file.
        // Default value means that enabled = false, etc.
        public string HighLimit;

        public string SamplingInterval;

        public string Threshold;

        public bool Enabled;

        public bool EnabledSpecified;

        public bool StoreSample;

        public bool StoreSampleSpecified;
    };
}
