/*
 * Reads and writes the register and log memory of a temperature-logging RFID tag through one
 * CAENRFIDTag, turning raw bytes into flags, fixed-point temperatures, floats and dates and back.
 * Public methods such as GetStatusInfo, the get/is readers, getMemorySample(Time),
 * setConfigurationToTag and getConfigurationFromTag lead into private dispatchers. SetGeneralParam
 * and GetGeneralParam handle control and status fields; SetGeneralHisto, GetGeneralHisto,
 * SetHistoParam and GetHistoParam handle Arrhenius, mean-kinetics and per-bin tables. All of them
 * go through ReadWithRetry and WriteWithRetry. Two caches sit beside the tag: StatusConf,
 * refreshed by status reads, and HistoConf, a Configuration updated in place by configuration gets
 * and sets so SerializeConf can save it. Many writers call IsLogging first and refuse to change
 * the tag while it logs, and single control bits are changed by reading the control word, editing
 * one bit and writing the word back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using BitClass;
using com.renvolor.RFIDLibrary;
using System.Windows.Forms;

namespace DemoSSTS
{
    /// <summary>
    /// Static members, the value converters and the retry helpers, need no tag; every instance
    /// member works on the tag given to the constructor and reaches the reader through its
    /// GetSource().
    /// </summary>
    public class SSTS
    {
        /************************************************
         * Register & Memory Areas definition and constansts
         * ********************************************/
        public static readonly short RegisterMemBank = 0x0003;
        /// <summary>
        /// Addresses are byte offsets inside RegisterMemBank, which has the same value as USER_MB.
        /// Sixteen-bit fields are stored big-endian, and 32-bit fields keep their low word first.
        /// That is why the date and ETA readers reorder the four bytes as {2,3,0,1} before decoding
        /// them.
        /// </summary>
        public static readonly short ControlRegisterAddress = (0x0014);
        /// <summary>
        /// The status word is decoded with StatusRegisterBitMask. This class only reads it and
        /// never writes to this address.
        /// </summary>
        private static readonly short StatusRegisterAddress = (0x00A2);
        private static readonly short SensorTypeRegisterAddress = (0x0002);
        private static readonly short SamplingDelayAddress = (0x0016);
        /// <summary>
        /// InitDate and ETA are two consecutive 4-byte Unix-second fields, 0x18 to 0x1B and 0x1C to
        /// 0x1F. Each stores its low word first, followed directly by the BinEnable block at 0x20.
        /// </summary>
        private static readonly short InitDateLowAddress = (0x0018);
        private static readonly short ShippingDateLowAddress = (0x00D4);
        private static readonly short ETALowAddress = (0x001C);
        private static readonly short StopDateLowAddress = (0x00D8);
        /// <summary>
        /// BinEnable, BinEnableSampleStore and BinEnableTimeStore are three consecutive words, so
        /// ALL_BIN_ENA reads or writes all six bytes from BinEnableAddress in one call. In the
        /// first two words, bit n of the big-endian value belongs to bin n.
        /// </summary>
        private static readonly short BinEnableAddress = (0x0020);
        private static readonly short BinEnableSampleStoreAddress = (0x0022);
        private static readonly short BinEnableTimeStoreAddress = (0x0024);
        /// <summary>
        /// Three tables of 16 two-byte entries follow each other: high limits at 0x26, sample
        /// intervals at 0x46 (0x26 + 32) and thresholds at 0x66 (0x26 + 64). ALL_HL_THRS_SI treats
        /// them as one 96-byte image, while CountBins reads only the first table.
        /// </summary>
        private static readonly short BinHighLimitStartAddress = (0x0026);
        private static readonly short BinSampletimeStartAddress = (0x0046);
        private static readonly short BinThresholdStartAddress = (0x0066);
        /// <summary>
        /// The 4-byte float at 0x86 and the 2-byte fixed-point threshold at 0x8A are adjacent, so
        /// ALL_MKT covers both with one 6-byte access.
        /// </summary>
        private static readonly short MKTActiveEnergyLowAddress = (0x0086);
        private static readonly short MKTThresholdAddress = (0x008A);
        /// <summary>
        /// Both are computed results that this class only reads. MKTTemp is a two-byte fixed-point
        /// temperature, while the field at ShelfTempAddress is a four-byte float read by
        /// ARRHENIUS_VALUE.
        /// </summary>
        private static readonly short MKTTempAddress = (0x00A4);
        private static readonly short ShelfRefTimeAddress = (0x0092);
        /// <summary>
        /// The Q10 float at 0x8E and the two words at 0x92 and 0x94 form the 8-byte block that
        /// ALL_ARRHENIUS reads or writes in one call.
        /// </summary>
        private static readonly short Shelf_Q10_TempLowAddress = (0x008E);
        private static readonly short ShelfLifeThresholdAddress = (0x0094);
        private static readonly short ShelfTempAddress = (0x00A6);
        /// <summary>
        /// The bin alarm word uses bit n for bin n. The 16 bin counters fill 0xAC to 0xCB and end
        /// exactly where LastSampleAddress begins.
        /// </summary>
        private static readonly short BinsAlarmAddress = (0x00AA);
        private static readonly short BinCounterStartAddress = (0x00AC);
        private static readonly short LastSampleAddress = (0x00CC);
        private static readonly short SamplesNumsAddress = (0x00CE);
        private static readonly short UserAreaStartAddress = (0x00D4);
        /// <summary>
        /// Logged samples start here and are always read in 32-byte blocks. Each entry is either 2
        /// bytes (temperature only) or SAM_ENTRY_SZ bytes (temperature and timestamp).
        /// </summary>
        private static readonly short LogAreaStartAddress = (0x0114);
        /* channel definition parameters */
        public static readonly short SAM_ENTRY_SZ = 6;
        /// <summary>
        /// These are the memory bank numbers of EPC Class 1 Gen 2 (reserved, EPC, TID, user);
        /// getChipRevision reads from TID_MB.
        /// </summary>
        public static readonly short RES_MB = 0x0000;
        public static readonly short EPC_MB = 0x0001;
        public static readonly short TID_MB = 0x0002;
        public static readonly short USER_MB = 0x0003;
        /* tag header definition */
        public static readonly short SAM_OF = 0x0004;
        public static readonly short FWR_OF = 0x0008;
        public static readonly short SERNUM_OF = 0x000A;
        /* sentineL channel definition */
        public static readonly short S_TYPE_OF = 0x0000;
        public static readonly short S_ATTR_OF = 0x0001;
        public static readonly short S_SUBS_OF = 0x0002;
        public static readonly short S_RESL_OF = 0x0003;
        public static readonly short S_DTTY_OF = 0x0004;
        public static readonly short S_TOLR_OF = 0x0005;
        public static readonly short S_OFFS_OF = 0x0006;
        public static readonly short S_LLIM_OF = 0x0008;
        public static readonly short S_HLIM_OF = 0x000A;
        public static readonly short S_STAT_OF = 0x000C;
        public static readonly short S_CTRL_OF = 0x000E;
        public static readonly short S_STTI_OF = 0x0010;
        public static readonly short S_SAMN_OF = 0x0014;
        public static readonly short S_SAMI_OF = 0x0016;
        public static readonly short S_LTHR_OF = 0x0018;
        public static readonly short S_HTHR_OF = 0x001A;
        public static readonly short S_LAST_OF = 0x001C; 
        public static readonly short S_DATA_OF = 0x0020;
        public static readonly short S_CHARPLUSCONFSIZE = 0x0010;
        /// <summary>
        /// This counts attempts, not repeats. The loop gives up and rethrows on the tenth failure,
        /// so there are at most nine retries after the first try.
        /// </summary>
        private static readonly int MAXREADWRITERETRY = 10;
        /************************************************
         * End Register & Memory Areas definition 
         * ********************************************/

        public static class ControlRegisterBitMask
        {
            /// <summary>
            /// Control-word bits are numbered on the big-endian value. All of them sit in the low
            /// byte, which is raw byte [1], so SetBitFlag(settings[1], n, …) changes the same bit
            /// as mask 1 &lt;&lt; n.
            /// </summary>
            public static readonly ushort ResetMemory = (1 << 0);
            public static readonly ushort ButtonEnable = (1 << 1);
            public static readonly ushort StartLogging = (1 << 2);
            public static readonly ushort StartDelayEnable = (1 << 3);
            /// <summary>
            /// Bits 4 and 5 form a two-bit RF sensitivity field: Low = 0x10, Medium = 0x20, High =
            /// 0x30, and the (0 &lt;&lt; n) terms add nothing. RadioSensHigh also serves as the
            /// mask that isolates the field in GetGeneralParam.
            /// </summary>
            public static readonly ushort RadioSensLow = ((1 << 4) | (0 << 5));
            public static readonly ushort RadioSensMedium = ((1 << 5) | (0 << 4));
            public static readonly ushort RadioSensHigh = (1 << 5 | 1 << 4);
            public static readonly ushort MeanKineticsEnable = (1 << 6);
            public static readonly ushort ArrheniusEnable = (1 << 7);
        }

        /// <summary>
        /// Battery level is the two-bit field in bits 0 and 1, so the four Battery constants are
        /// its values 0 to 3 rather than separate flags. BatteryEmpty is 0, so ANDing any word with
        /// it gives it back. The remaining masks are single bits.
        /// </summary>
        public static class StatusRegisterBitMask
        {
            public static readonly ushort BatteryEmpty = ((0 << 0) | (0 << 1));
            public static readonly ushort BatteryLow = ((1 << 0) | (0 << 1));
            public static readonly ushort BatteryMid = ((0 << 0) | (1 << 1));
            public static readonly ushort BatteryHigh = ((1 << 0) | (1 << 1));
            public static readonly ushort MemoryFull = (1 << 2);
            public static readonly ushort ETAAlarm = (1 << 3);
            public static readonly ushort HistoThreshold = (1 << 4);
            public static readonly ushort MeanKineticsAlarm = (1 << 5);
            public static readonly ushort ArrheniusAlarm = (1 << 6);
        }
        /* STATUS_STRUCT*/
        public class SSTS_Status
        {
            /// <summary>
            /// These fields mirror values this class last read from or wrote to the tag; nothing in
            /// this class is ever sent to the tag.
            /// </summary>
            private bool ResetMemory;
            private bool StartLogging;
            private bool MemoryFull;
            private ushort SampleDelay; //16-bit unsigned int representing the delay for the first temperature sample
            private ushort NumSamples; //16bit
            private ushort[] bincounter;
            private float LastTemperature;
            private float ArrheniusValue;
            private float MeanKineticsValue;

            private DateTime ShippingDate;
            private bool StartDelayEnable;
            private bool ButtonEnable;
            private bool MeanKineticsEnable;
            private bool ArrheniusEnable;
            private ushort BatteryLevel;
            private bool ETAAlarm;
            private bool[] BinAlarm;
            private bool HistoThresholdAlarm;
            private bool MeanKineticsAlarm;
            private bool ArrheniusAlarm;

            /// <summary>
            /// Both arrays have 16 slots, one per possible bin. setBinCounter and setBinAlarm throw
            /// IndexOutOfRangeException for any index outside 0 to 15.
            /// </summary>
            public SSTS_Status()
            {

                bincounter = new ushort[16];
                BinAlarm = new bool[16];
            }   
            /// <summary>
            /// Once the field becomes true it stays true. The setter then ignores every later
            /// assignment, including the false that SetGeneralParam and GetGeneralParam may pass
            /// in.
            /// </summary>
            public bool RESET_MEMORY
            {
                get { return ResetMemory; }
                set {   
                    if (ResetMemory == false)
                        ResetMemory=value; }
            }
            public DateTime DATE
            {
                get { return ShippingDate; }
                set { ShippingDate = value; }
            }
            public bool MEMORY_FULL
            {
                get { return MemoryFull; }
                set { MemoryFull = value; }
            }
            public bool START_LOGGING
            {
                get { return StartLogging; }
                set { StartLogging = value; }
            }
            public float LAST_TEMPERATURE
            {
                get { return LastTemperature; }
                set { LastTemperature = value; }
            }
            public ushort NUM_SAMPLES
            {
                get { return NumSamples; }
                set { NumSamples = value; }
            }
            public ushort LEVEL_BATTERY
            {
                get { return BatteryLevel; }
                set { BatteryLevel = value; }
            }

            public bool ALARM_ETA
            {
                get { return ETAAlarm; }
                set { ETAAlarm = value; }
            }

            public bool ALARM_HISTOGRAM_THRESHOLD
            {
                get { return HistoThresholdAlarm; }
                set { HistoThresholdAlarm = value; }
            }

            public bool ALARM_MEANKINETICS
            {
                get { return MeanKineticsAlarm; }
                set { MeanKineticsAlarm = value; }
            }

            public bool ALARM_ARRHENIUS
            {
                get { return ArrheniusAlarm; }
                set { ArrheniusAlarm = value; }
            }


            public float ARRHENIUS_VALUE
            {
                get { return ArrheniusValue; }
                set { ArrheniusValue = value; }
            }

            public float MKT_VALUE
            {
                get { return MeanKineticsValue; }
                set { MeanKineticsValue = value; }
            }

            public ushort getBinCounter(int binIndex)
            {
                return bincounter[binIndex];
            }
            public void setBinCounter(int binIndex, ushort value)
            {
                bincounter[binIndex] = value;
            }

            public bool getBinAlarm(int binIndex)
            {
                return BinAlarm[binIndex];
            }
            public void setBinAlarm(int binIndex, bool value)
            {
                BinAlarm[binIndex] = value;
            }
        }
        /// <summary>
        /// Selects one control, status or date field for SetGeneralParam and GetGeneralParam.
        /// SetGeneralParam rejects the status-derived members (measured values, alarms,
        /// BATTERYLEVEL, NUM_SAMPLES) with ReadOnlyParameterException. STATUS stands for the whole
        /// status word and CONF_CONTROL for the control-word fields together.
        /// </summary>
        public enum GeneralParam
        {
            BUTTON_ENABLE,
            SAMPLE_STORE_TIME,
            START_LOGGING,
            SAMPLING_DELAY,
            SAMPLING_DELAY_ENABLE,
            DATE,
            ETA,
            RESET_MEMORY,
            RF_SENSITIVITY,
            BATTERYLEVEL,
            MEMORYFULL_ALARM,
            ETA_ALARM,
            BIN_ALARM,
            LAST_TEMPERATURE_SAMPLED,
            NUM_SAMPLES,
            MEANKINETICS_ENABLE,
            MEANKINETICS_VALUE,
            MEANKINETICS_ALARM,
            ARRHENIUS_ENABLE,
            ARRHENIUS_VALUE,
            ARRHENIUS_ALARM,
            STATUS,
            CONF_CONTROL
        };
        /// <summary>
        /// One decoded log entry: a temperature converted by FixPToFloat, and a timestamp counted
        /// from the Unix epoch with no time zone conversion.
        /// </summary>
        public struct SampleTimeStamp
        {
            public float temperature;
            public DateTime timestamp;
        }
        /// <summary>
        /// Selects an Arrhenius, mean-kinetics or histogram field. SetGeneralHisto and
        /// GetGeneralHisto accept only the Arrhenius, mean-kinetics and ALL_* members.
        /// SetHistoParam and GetHistoParam refuse the five single Arrhenius and mean-kinetics
        /// members and work on one bin chosen by index.
        /// </summary>
        public enum HistoParam
        {
            ARRHENIUS_Q10,
            ARRHENIUS_REFTIME,
            ARRHENIUS_THRESHOLD,
            ALL_ARRHENIUS,
            MEANKINETICS_EN_ACTV,
            MEANKINETICS_THRESHOLD,
            ALL_MKT,
            HISTO_ENABLE,
            HISTO_BINCOUNTER,
            UPPERLIMIT,
            SAMPLE_INTERVAL,
            THRESHOLD,
            SAMPLESTORE,
            BIN_ALARM,
            BIN_COUNTER,
            ALL_BIN_ENA,
            ALL_HL_THRS_SI
        };
        /// <summary>
        /// Holds the 8-byte Arrhenius block: Q10 as a float in bytes 0 to 3, then refTime and
        /// threshold as big-endian words.
        /// </summary>
        public struct ARRHENIUS_Param
        {
            public float Q10;
            
            public ushort refTime;
            
            public ushort threshold;
        };
        /// <summary>
        /// Holds the 6-byte mean-kinetics block: EnActv as a float, and thresTemp in degrees, which
        /// is stored on the tag in the fixed-point form from FloatToFixP.
        /// </summary>
        public struct MKT_Param
        {
            public float EnActv;
            public float thresTemp;
        };
        /// <summary>
        /// Per-bin tables for ALL_HL_THRS_SI, where the list index is the bin number. The tag
        /// tables have 16 slots each, so longer lists do not fit, and the writer pads missing bins.
        /// </summary>
        public struct Bin_Hi_Thrs_Si
        {
            public List<float> highLimit;
            public List<ushort> Threshold;
            public List<ushort> sampleInterval;
        }
        /// <summary>
        /// Per-bin enable and store-sample flags, where the list index is the bin number.
        /// timeStampStore decides whether the third word of the BinEnable block is filled or zero.
        /// </summary>
        public struct Bin_Ena_Bits
        {
            public List<bool> BinEnable;
            public List<bool> BinEnableStore;
            public bool timeStampStore;
        }
        /// <summary>
        /// The control-word fields as CONF_CONTROL reads and writes them. RFSens is the two-bit
        /// field as a number: 1 = Low, 2 = Mid, 3 = High, and 0 when both bits are clear on read.
        /// </summary>
        public struct Conf_Control
        {
            public bool startButtonEnable;
            public bool delayStartEnable;
            public UInt16 RFSens;
            public bool mktEnable;
            public bool arrheniusEnable;
        }
        /// <summary>
        /// These are the names used for RF sensitivity in the configuration. SetGeneralParam and
        /// setConfigurationToTag match the same literal strings, so all three must agree.
        /// </summary>
        public static readonly string[] powerRF = {"Low", "Mid", "High" };
        /// <summary>
        /// Snapshot returned by GetStatusInfo and GetPreliminaryInfo. BatteryLevel holds one of the
        /// StatusRegisterBitMask battery values. The two arrays have one entry per counted bin in
        /// GetStatusInfo and are empty in GetPreliminaryInfo.
        /// </summary>
        public struct SSTSStatusInfo
        {
            public ushort BatteryLevel;
            public bool ETAAlarm;
            public bool[] BinAlarm;
            public bool HistoThresholdAlarm;
            public bool MemoryFull;
            public bool MeanKineticsAlarm;
            public bool ArrheniusAlarm;
            public ushort NumSamples;
            public float LastSample;
            public ushort[] bincounter;
            public float ArrheniusValue;
            public float MKTValue;
        }


        private bool DEBUG; //In ITS version, should be set ON only for debug purpose

        // RENVOLOR RFID Tag
        private CAENRFIDTag TagInfo = null;

        /// <summary>
        /// Status cache refreshed as a side effect of status reads, IsLogging and some control
        /// writes.
        /// </summary>
        private SSTS_Status StatusConf = new SSTS_Status();
        /// <summary>
        /// Replaced by setConfigurationToTag and getConfigurationFromTag. Apart from that, every
        /// get or set of a configuration field writes the matching string or flag into this object
        /// in place.
        /// </summary>
        private Configuration HistoConf = null;    // structure containing all the histo config infos.

        /// <summary>
        /// The fresh Configuration has its four Items filled, but its ConfigurationBins.Bin array
        /// is still null. Bin operations that touch HistoConf therefore need setConfigurationToTag
        /// or getConfigurationFromTag to have run first.
        /// </summary>
        public SSTS(CAENRFIDTag thisTag)
        {
            TagInfo = thisTag;
            HistoConf = new Configuration();
        }

        /// <summary>
        /// get General Status info
        /// 
        /// It gets the following status information:
        /// * battery level
        /// * ETA Timer status and MEMORYFULL alarm;
        /// * histogram threshold alarm by channel;
        /// * mean kinetics alarm;
        /// * temparature and Mean Kinetics value;
        /// * shelf life expired alarm and value.
        /// 
        /// </summary>
        /// <returns></returns>
        public SSTSStatusInfo GetStatusInfo()
        {
            // Reads the status word once and derives every alarm flag from that one value. It then
            // makes separate reads for bin alarms, bin counters and the three measured values.
            // With at least one bin this is eight tag reads, including the two CountBins calls.
            SSTSStatusInfo iStatus = new SSTSStatusInfo();

            // Lettura registro status e set variabili
            
            ushort data = (ushort)GetGeneralParam(GeneralParam.STATUS);
            iStatus.ArrheniusAlarm = ((data & StatusRegisterBitMask.ArrheniusAlarm) == StatusRegisterBitMask.ArrheniusAlarm);    
            StatusConf.ALARM_ARRHENIUS = iStatus.ArrheniusAlarm;
            BitFunction bf = new BitFunction();
            // On a little-endian host, GetBytes(data)[0] is the low byte of the word, so bit0 and
            // bit1 are status bits 0 and 1, the battery field. Example: status 0x0012 gives bit1 =
            // 1 and bit0 = 0, so BatteryLevel = BatteryMid, and bit 4 also sets
            // HistoThresholdAlarm.
            int bit0 = bf.GetBitFlag(BitConverter.GetBytes(data)[0], 0);
            int bit1 = bf.GetBitFlag(BitConverter.GetBytes(data)[0], 1);
            if (bit1 == 1 && bit0 == 0)
                iStatus.BatteryLevel = StatusRegisterBitMask.BatteryMid;
            else if (bit1 == 0 && bit0 == 1)
                iStatus.BatteryLevel = StatusRegisterBitMask.BatteryLow;
            else if (bit1 == 1 && bit0 == 1)
                iStatus.BatteryLevel = StatusRegisterBitMask.BatteryHigh;
            else
                iStatus.BatteryLevel = StatusRegisterBitMask.BatteryEmpty;
            StatusConf.LEVEL_BATTERY = iStatus.BatteryLevel;

            // Lettura e set alarm allo stato corrente
            iStatus.BinAlarm = GetBinAlarms();
            // The alarm array length comes from CountBins, so it is the tag's current bin count,
            // between 0 and 16, and always fits the 16 slots in StatusConf.
            for (int i = 0; i < iStatus.BinAlarm.Length; i++)
            {
                StatusConf.setBinAlarm(i, iStatus.BinAlarm[i]);
            }

            // Lettura e set contatori delle soglie
            iStatus.bincounter = GetBinCounter();
            // The counter array is sized by its own CountBins call and is copied slot by slot into
            // StatusConf.
            for (int i = 0; i < iStatus.bincounter.Length; i++)
            {
                StatusConf.setBinCounter(i, iStatus.bincounter[i]);
            }

            //Lettura histo thr alarm
            iStatus.HistoThresholdAlarm = ((data & StatusRegisterBitMask.HistoThreshold) == StatusRegisterBitMask.HistoThreshold);
            StatusConf.ALARM_HISTOGRAM_THRESHOLD = iStatus.HistoThresholdAlarm;

            //Lettura ETA TImer 
            iStatus.ETAAlarm = ((data & StatusRegisterBitMask.ETAAlarm) == StatusRegisterBitMask.ETAAlarm);
            StatusConf.ALARM_ETA = iStatus.ETAAlarm;

            //Lettura mean kinetics alarm
            iStatus.MeanKineticsAlarm = ((data & StatusRegisterBitMask.MeanKineticsAlarm) == StatusRegisterBitMask.MeanKineticsAlarm);
            StatusConf.ALARM_MEANKINETICS = iStatus.MeanKineticsAlarm;
            
            // GetGeneralParam returns boxed values, so each cast must match the boxed type
            // exactly. These three cases box a float, and STATUS above boxes a ushort.
            iStatus.LastSample = (float)GetGeneralParam(GeneralParam.LAST_TEMPERATURE_SAMPLED);
            iStatus.MKTValue = (float)GetGeneralParam(GeneralParam.MEANKINETICS_VALUE);;
            iStatus.ArrheniusValue = (float)GetGeneralParam(GeneralParam.ARRHENIUS_VALUE);
            iStatus.MemoryFull = ((data & StatusRegisterBitMask.MemoryFull) == StatusRegisterBitMask.MemoryFull);
            StatusConf.MEMORY_FULL = iStatus.MemoryFull;
            

            return iStatus;
        }

        /// <summary>
        /// Get the status only of: battery, ETA, ShelfLife, Mean Kinetics
        /// </summary>
        /// <returns>Status of the tag about: Battery, ETA Timer, Mean Kinetics, Shelf Life and Memory.</returns>
        public SSTSStatusInfo GetPreliminaryInfo()
        {
            // Decodes the status word the same way as GetStatusInfo, but with a single tag read.
            // The bin arrays come back empty, and LastSample, MKTValue and ArrheniusValue keep
            // their default of 0.
            SSTSStatusInfo iStatus = new SSTSStatusInfo();
            
            // Lettura registro status e set variabili
            ushort data = (ushort)GetGeneralParam(GeneralParam.STATUS);
            iStatus.ArrheniusAlarm = ((data & StatusRegisterBitMask.ArrheniusAlarm) == StatusRegisterBitMask.ArrheniusAlarm);
            StatusConf.ALARM_ARRHENIUS = iStatus.ArrheniusAlarm;
            BitFunction bf = new BitFunction();
            int bit0 = bf.GetBitFlag(BitConverter.GetBytes(data)[0], 0);
            int bit1 = bf.GetBitFlag(BitConverter.GetBytes(data)[0], 1);
            if (bit1 == 1 && bit0 == 0)
                iStatus.BatteryLevel = StatusRegisterBitMask.BatteryMid;
            else if (bit1 == 0 && bit0 == 1)
                iStatus.BatteryLevel = StatusRegisterBitMask.BatteryLow;
            else if (bit1 == 1 && bit0 == 1)
                iStatus.BatteryLevel = StatusRegisterBitMask.BatteryHigh;
            else
                iStatus.BatteryLevel = StatusRegisterBitMask.BatteryEmpty;
            StatusConf.LEVEL_BATTERY = iStatus.BatteryLevel;
          
            // Empty arrays rather than null let callers loop over the result without a null check.
            iStatus.BinAlarm = new bool[0];
            iStatus.bincounter = new ushort[0];
            //Lettura histo thr alarm
            iStatus.HistoThresholdAlarm = ((data & StatusRegisterBitMask.HistoThreshold) == StatusRegisterBitMask.HistoThreshold);
            StatusConf.ALARM_HISTOGRAM_THRESHOLD = iStatus.HistoThresholdAlarm;

            //Lettura ETA TImer 
            iStatus.ETAAlarm = ((data & StatusRegisterBitMask.ETAAlarm) == StatusRegisterBitMask.ETAAlarm);
            StatusConf.ALARM_ETA = iStatus.ETAAlarm;

            //Lettura mean kinetics alarm
            iStatus.MeanKineticsAlarm = ((data & StatusRegisterBitMask.MeanKineticsAlarm) == StatusRegisterBitMask.MeanKineticsAlarm);
            StatusConf.ALARM_MEANKINETICS = iStatus.MeanKineticsAlarm;

    
            iStatus.MemoryFull = ((data & StatusRegisterBitMask.MemoryFull) == StatusRegisterBitMask.MemoryFull);
            StatusConf.MEMORY_FULL = iStatus.MemoryFull;            

            return iStatus;
        }

        /// <summary>
        /// Counters are big-endian words starting at BinCounterStartAddress, one per counted bin.
        /// With zero bins no read is made and the loop does not run, so an empty array is returned
        /// while counters stays null.
        /// </summary>
        public ushort[] GetBinCounter()
        {
            ushort[] ctrs;

           
            int nbin = CountBins(); 
            ctrs = new ushort[nbin];
            byte[] counters = null;
            
            if (nbin > 0 )
                counters = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                  RegisterMemBank, BinCounterStartAddress, (short)(2 * nbin));
            for (int i = 0; i < nbin; i++)
                ctrs[i] = (ushort)(counters[i * 2] << 8 | counters[i * 2 + 1]);
                                              
            return ctrs;
        }

        /// <summary>
        /// For callers that already know the bin count, this variant saves the CountBins read. A
        /// count of 0 still issues a zero-length read, and counts above 16 would reach past the
        /// counter table.
        /// </summary>
        public ushort[] GetBinCounter(int nbins)
        {
            ushort[] ctrs = new ushort[nbins];

            byte[] counters = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                  RegisterMemBank, BinCounterStartAddress, (short)(2 * nbins));
            for (int i = 0; i < nbins; i++)
                ctrs[i] = (ushort)(counters[i*2] << 8 | counters[i*2+1]);
                                              

            return ctrs;
        }

        /// <summary>
        /// The alarm word holds bin n in bit n. In the raw bytes, bins 0 to 7 are in alarms[1] and
        /// bins 8 to 15 in alarms[0]. Example: bytes {0x01, 0x04} set bins 2 and 8.
        /// </summary>
        public bool[] GetBinAlarms()
        {
            int nbins = CountBins();
            bool[] Alarms = new bool[nbins];
            byte[] alarms = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                   RegisterMemBank, BinsAlarmAddress, 2);
            for (int i = 0; i < nbins; i++)
            {
                if (i < 8)
                    Alarms[i] = new BitFunction().GetBitFlag(alarms[1], i) != 0;
                else
                    Alarms[i] = new BitFunction().GetBitFlag(alarms[0], i - 8) != 0;
            }
            
            return Alarms;
        }

        /// <summary>
        /// Same decoding with a count from the caller instead of CountBins. The two-byte read
        /// covers 16 bins, and GetBitFlag returns 0 for shifts past the byte, so any bins beyond 16
        /// read as false.
        /// </summary>
        public bool[] GetBinAlarms(int nbins)
        {
            bool[] Alarms = new bool[nbins];

            byte[] alarms = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                 RegisterMemBank, BinsAlarmAddress, 2);
            for (int i = 0; i < nbins; i++)
            {
                if (i < 8)
                    Alarms[i] = new BitFunction().GetBitFlag(alarms[1], i) != 0;
                else
                    Alarms[i] = new BitFunction().GetBitFlag(alarms[0], i - 8) != 0;
            }
            return Alarms;
        }

        /// <summary>
        /// Checking here gives the caller a plain message; SetGeneralParam checks again and would
        /// otherwise wrap its refusal. RESET_MEMORY sets only control bit 0, and nothing is written
        /// if that bit is already set.
        /// </summary>
        public void SSTSReset()
        {
            if (IsLogging())
                 throw new Exception("Can't reset during logging");

            SetGeneralParam(GeneralParam.RESET_MEMORY,true);
        }
        /// <summary>
        /// Replaces any failure, including a refused write, with one generic message and drops the
        /// original exception. If logging is already on, SetGeneralParam returns without writing.
        /// </summary>
        public void SSTSStart()
        {
            try
            {
                SetGeneralParam(GeneralParam.START_LOGGING, true);
            }
            catch (Exception)
            {
                throw new Exception("Can't start logging. Be sure your tag is in the reader's field or not be corrupted");
            }
        }
        /// <summary>
        /// Clears control bit 2 only when the tag is logging, otherwise nothing is written.
        /// Failures arrive as an Exception with an empty message and the cause in InnerException.
        /// </summary>
        public void SSTSStop()
        {
            SetGeneralParam(GeneralParam.START_LOGGING, false);
        }

        /// <summary>
        /// Setting Shipping Date.
        /// </summary>
        /// <param name="dt"></param>
        public void SetDate(DateTime dt)
        {
            // Writes the Unix seconds of dt to InitDateLowAddress, the field getInitDate and
            // IsDateTimeSet read back, and refuses while logging. dt is converted as given,
            // whatever its DateTimeKind.
            SetGeneralParam(GeneralParam.DATE, dt);
        }
        /// <summary>
        /// Reads NUM_SAMPLES, then the log area in 32-byte blocks, and decodes entries of
        /// SAM_ENTRY_SZ bytes each. A modal message box reporting the transfer time appears before
        /// decoding, so the method does not return until the user closes it.
        /// </summary>
        public SampleTimeStamp[] getMemorySampleTime()
        {
            try
            {
                ushort samples = (ushort)GetGeneralParam(GeneralParam.NUM_SAMPLES);
                SampleTimeStamp[] outArray = new SampleTimeStamp[samples];

                int nIterations = 0;
                if (samples <= 0)
                    return new SampleTimeStamp[0];
                // Rounds the byte count up to whole 32-byte blocks. Example: 10 samples × 6 = 60
                // bytes, 60 % 32 = 28, so 60 / 32 + 1 = 2 blocks (64 bytes). 16 samples make 96
                // bytes, which fill exactly 3 blocks.
                if (((samples * SAM_ENTRY_SZ) % 32) > 0)
                {
                    // add an extra block
                    nIterations = (samples * SAM_ENTRY_SZ) / 32 + 1;
                }
                else
                {
                    // symply use all blocks required
                    nIterations = (samples * SAM_ENTRY_SZ) / 32;
                }
                byte[] inArray = new byte[32 * nIterations];
                byte[] beforeBlk;

                // Only the block reads are timed; the sample-count read before them is not
                // included.
                DateTime start = DateTime.Now;
                for (int i = 0; i < nIterations; i++)
                {
                    // Block i starts 32 × i bytes after LogAreaStartAddress and lands in inArray
                    // at the same offset, so the buffer holds the log area contiguously.
                    beforeBlk = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                        RegisterMemBank, (short)(LogAreaStartAddress + i * 32), 32);
                    beforeBlk.CopyTo(inArray, i * 32);
                }
                DateTime end = DateTime.Now;
                TimeSpan elapsed = end.Subtract(start);

                // The whole seconds of the transfer, then its milliseconds as three digits.
                MessageBox.Show("Data downloaded: " + samples + "samples(included each timestamp) in "
                                + (int)elapsed.TotalSeconds + "," + elapsed.Milliseconds.ToString("000") + " seconds.", "Information"
                                , MessageBoxButtons.OK, MessageBoxIcon.Information);



                for (int i = 0; i < samples; i++)
                {
                    // Entry i starts at byte 6 × i; the literal 6 matches SAM_ENTRY_SZ. Bytes 0
                    // and 1 are the temperature, high byte first. Example: 0x03 0x29 = 809 → 25 +
                    // 9/32 = 25.28125 degrees.
                    ushort tempInt = (ushort)(inArray[i * 6] << 8 | inArray[i * 6 + 1]);

                    outArray[i].temperature = FixPToFloat(tempInt);
                    // Bytes 2 and 3 are the low word and bytes 4 and 5 the high word. Putting the
                    // high word first gives the big-endian order ConvertFromUnixTimestamp(byte[])
                    // expects. Example: bytes 2 to 5 = 00 64 00 00 become {00,00,00,64}, 100
                    // seconds after the epoch.
                    byte[] data = { inArray[i * 6 + 4], inArray[i * 6 + 5], inArray[i * 6 + 2], inArray[i * 6 + 3] };
                    outArray[i].timestamp = ConvertFromUnixTimestamp(data);

                }
                return outArray;
            }
            catch (Exception ex)
            {
                // Every failure, from the count read, a block read or the conversion, reaches the
                // caller as an Exception with an empty message; the real cause is in
                // InnerException.
                throw new Exception("", ex);
            }
        }
        /// <summary>
        /// Uses the same block read as getMemorySampleTime but assumes two-byte entries holding
        /// only a temperature, with no timestamp.
        /// </summary>
        public float[] getMemorySample()
        {
            try
            {
                ushort samples = (ushort)GetGeneralParam(GeneralParam.NUM_SAMPLES);
                float[] outArray = new float[samples];

                int nIterations = 0;
                if (samples <= 0)
                    return new float[0];
                // Example: 20 samples → 40 bytes, 40 % 32 = 8, so 2 blocks (64 bytes) are read and
                // the last 24 bytes are ignored.
                if (((samples * 2) % 32) > 0 )
                {
                    // add an extra block
                    nIterations = (samples * 2) / 32 + 1;
                }
                else
                {
                    // symply use all blocks required
                    nIterations = (samples * 2) / 32;
                }

                byte[] inArray = new byte[32 * nIterations];
                byte[] beforeBlk;

                DateTime start = DateTime.Now;
                
                for (int i = 0; i < nIterations; i++ )
                {
                    beforeBlk = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                        RegisterMemBank, (short)(LogAreaStartAddress + i * 32), 32);
                    beforeBlk.CopyTo(inArray, i * 32);
                }
                DateTime end = DateTime.Now;
                TimeSpan elapsed = end.Subtract(start);

                MessageBox.Show("Data downloaded: " + samples + "samples(without timestamping) in "
                                + (int)elapsed.TotalSeconds + "," + elapsed.Milliseconds.ToString("000") + " seconds.", "Information"
                                , MessageBoxButtons.OK, MessageBoxIcon.Information);
                
                // Entry i is bytes 2i and 2i + 1, high byte first, decoded with the same
                // fixed-point rule as the timestamped log.
                for (int i = 0; i < samples; i++)
                {
                    // LSB/MSB
                    ushort tempInt = (ushort)(inArray[i * 2] << 8 | inArray[i * 2 + 1]);

                    outArray[i] = FixPToFloat(tempInt);
                }
                return outArray;
            }
            catch (Exception ex)
            {
                throw new Exception("", ex);
            }
        }

        /// <summary>
        /// Performs the same two-byte big-endian read as GetGeneralParam(NUM_SAMPLES), but leaves
        /// StatusConf untouched and wraps failures in an Exception with an empty message.
        /// </summary>
        public ushort getNumSamples()
        {
            try
            {
                byte[] buff = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                        RegisterMemBank, SamplesNumsAddress, 2);
                ushort numSamples = (ushort)(buff[0] << 8 | buff[1]); //LSB/MSB
                
                return numSamples;
            }
            catch (Exception ex)
            {
                throw new Exception("", ex);
            }
        }
        
        /// <summary>
        /// Convert a fixed-point temperature read from the tag into a float:
        /// the integer part (8 bit, two's complement) is above the lowest 5 bits, which hold the fraction in 1/32.
        /// </summary>
        /// <param name="temp">Fixed-point temperature.</param>
        /// <returns>Temperature as float.</returns>
        public static float FixPToFloat(ushort temp)
        {
            float rFloat;
            // Example: 809 → 809 >> 5 = 25 and 809 & 0x1F = 9, giving 25.28125. A signed example:
            // 8016 → 8016 >> 5 = 250, and 250 − 256 = −6; the fraction is 16/32, giving −5.5.
            int rInt = temp >> 5;
            if (rInt > 127) // integer part is 128 .. 255, bitwise complement: -128 .. -1  
                rInt -= 256;
            int rDec = temp & 0x1F;
            rFloat = rInt + rDec / 32f;
            return rFloat;
        }

        /// <summary>
        /// Inverse of FixPToFloat for the layout of an 8-bit integer part over a 5-bit fraction.
        /// Values at or above 0 are simply multiplied by 32, while values below 0 take the branch
        /// that builds the two's-complement form.
        /// </summary>
        public static ushort FloatToFixP(float temp)
        {
            ushort rUShort;
            /*
             * Tmin presa dal datasheet è -20
             * -20 +128= 108
             * 108.0*32= 3456
             * */
            if (temp < 0f)
            {
                // Adding 0x1000, which is 128 × 32, makes the total (temp + 256) × 32. Example:
                // −5.5 → 122.5 × 32 = 3920, + 4096 = 8016, which FixPToFloat turns back into −5.5.
                float intermediate = (temp + 128) * 32 ; // shift + multiply by 32
                rUShort = (ushort) (((ushort)intermediate) + 0x1000);
            }
            else
            {
                // The cast truncates the fraction. Example: 25.3 → 809.6 → 809, which reads back
                // as 25.28125, so a written value can come back slightly lower.
                rUShort = (ushort)(temp * 32); // max 70*32 = 2240 multiply by 32
            }
            return rUShort;
        }
        
        /// <summary>
        /// Convert a unix time stamp measured in seconds in a date.
        /// </summary>
        /// <param name="timestamp"></param>
        /// <returns>DateTime</returns>
        public static DateTime ConvertFromUnixTimestamp(long timestamp)
        {
            // Counts from the Unix epoch with Kind left Unspecified, so no UTC or local conversion
            // takes place; negative seconds give times before the epoch.
            DateTime unixOrigin = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            DateTime returnTs = unixOrigin.AddSeconds((double)timestamp);
            return returnTs;
        }

        /// <summary>
        ///  Convert Unix time value in DateTime assuming big endian encoding
        /// </summary>
        /// <param name="data">
        /// Array of byte where data[0] and data[1] are the MSB, data[2] and data[3] are the LSB</param>
        /// <returns>returns DateTime</returns>
        public static DateTime ConvertFromUnixTimestamp(byte[] data)
        {

            // Builds the value from big-endian bytes. data[0] << 24 is computed as an int, so a
            // first byte of 0x80 or more makes the sum negative and the date falls before the
            // epoch. Example: {0x00,0x01,0x51,0x80} = 86400, one day after the epoch.
            long temp = data[3] + (data[2] << 8) + (data[1] << 16) + (data[0] << 24);
            DateTime unixOrigin = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            DateTime returnTs = unixOrigin.AddSeconds((double)temp);
            return returnTs;
        }

        /// <summary>
        /// Convert DataTime in Unix timestamp. Big Endian encoding
        /// </summary>
        /// <param name="date">DateTime</param>
        /// <returns> Array byte[]: data[0] and data[1] are the MSB, data[2] and data[3] are the LSB</returns>
        public static byte[] ConvertToUnixTimestamp(DateTime date)
        {
            // Subtraction ignores DateTimeKind, so date is taken as it stands. Fractional seconds
            // are floored, and only the low 32 bits are kept, big-endian. Example: epoch + 100.7 s
            // → 100 → {0x00,0x00,0x00,0x64}.
            DateTime unixOrigin = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            TimeSpan diff = date - unixOrigin;
            
            byte[] data = new byte[4];
            long timestamp = (long)Math.Floor(diff.TotalSeconds);
            data[0] = (byte)((timestamp) >> 24);
            data[1] = (byte)((timestamp >> 16) & (0xFF));
            data[2] = (byte)((timestamp >> 8) & (0xFF));
            data[3] = (byte)((timestamp) & (0xFF));

            return data;
        }

        /// <summary>
        /// Reading data from Tag. This function automatically tries to read data after failure.
        /// The retry attempts are set by <see cref="SSTS.MAXREADWRITERETRY"/>
        /// </summary>
        /// <param name="LS_0">Source </param>
        /// <param name="tag">Tag info </param>
        /// <param name="bank">Memory area</param>
        /// <param name="address">Start address.</param>
        /// <param name="bytes">Byte to Read</param>
        /// <param name="Password">Password</param>
        /// <returns></returns>
        public static byte[] ReadWithRetry(CAENRFIDLogicalSource LS_0, CAENRFIDTag tag, short bank, short address, short bytes, int Password)
        {
            // Retries at once, with no pause, up to MAXREADWRITERETRY attempts in total. Only the
            // exception from the last attempt is rethrown, and earlier failures are discarded. The
            // password is passed straight through to the reader library.
            int i = 0;
            while (true)
            {
                try
                {
                    return LS_0.ReadTagData_EPC_C1G2(tag, bank, address, bytes, Password);
                }
                catch (Exception e)
                {
                    i++;
                    // i counts failures, so the tenth failed attempt ends the loop.
                    if (i == MAXREADWRITERETRY)
                        throw e;
                    continue;
                }
            }
        }

        /// <summary>
        /// Reading data from Tag. This function automatically tries to read data after failure.
        /// The retry attempts are set by <see cref="SSTS.MAXREADWRITERETRY"/>
        /// </summary>
        /// <param name="LS_0">Source </param>
        /// <param name="tag">Tag info </param>
        /// <param name="bank">Memory area</param>
        /// <param name="address">Start address.</param>
        /// <param name="bytes">Byte to Read</param>
        /// <returns></returns>
        public static byte[] ReadWithRetry(CAENRFIDLogicalSource LS_0, CAENRFIDTag tag, short bank, short address, short bytes)
        {
            // Same retry loop as the password overload, used by every read in this class.
            int i = 0;
            while (true)
            {
                try
                {
                    return LS_0.ReadTagData_EPC_C1G2(tag, bank, address, bytes);
                }
                catch (Exception e)
                {
                    i++;
                    if (i == MAXREADWRITERETRY)
                        throw e;
                    continue;
                }
            }
        }

        /// <summary>
        /// Writing data to Tag. This function automatically tries to re-write data after failure.
        /// The retry attempts are set by <see cref="SSTS.MAXREADWRITERETRY"/>
        /// </summary>
        /// <param name="LS_0">Source </param>
        /// <param name="tag">Tag info </param>
        /// <param name="bank">Memory area</param>
        /// <param name="address">Start address.</param>
        /// <param name="bytes">Byte to Write</param>
        /// <param name="data">Array of bytes containing data to be written to the tag</param>
        /// <param name="Password"></param>
        public static void WriteWithRetry(CAENRFIDLogicalSource LS_0, CAENRFIDTag tag, short bank, short address, short bytes, byte[] data, int Password)
        {
            // Same retry policy for writes. After a failure the whole range is sent again with the
            // same data, so the write can repeat, and each call must be idempotent.
            int i = 0;
            while (true)
            {
                try
                {
                    LS_0.WriteTagData_EPC_C1G2(tag, bank, address, bytes, data, Password);
                }
                catch (Exception e)
                {
                    i++;
                    if (i == MAXREADWRITERETRY)
                        throw e;
                    continue;
                }
                // Reached only after a successful write; without the break, the loop would write
                // again and again.
                break;
            }
        }

        /// <summary>
        /// Writing data to Tag. This function automatically tries to re-write data after failure.
        /// The retry attempts are set by <see cref="SSTS.MAXREADWRITERETRY"/>
        /// </summary>
        /// <param name="LS_0">Source </param>
        /// <param name="tag">Tag info </param>
        /// <param name="bank">Memory area</param>
        /// <param name="address">Start address.</param>
        /// <param name="bytes">Byte to Write</param>
        /// <param name="data">Array of bytes containing data to be written to the tag</param>
        public static void WriteWithRetry(CAENRFIDLogicalSource LS_0, CAENRFIDTag tag, short bank, short address, short bytes, byte[] data)
        {
            // Same write loop without a password, used by every write in this class.
            int i = 0;
            while (true)
            {
                try
                {
                    LS_0.WriteTagData_EPC_C1G2(tag, bank, address, bytes, data);
                }
                catch (Exception e)
                {
                    i++;
                    if (i == MAXREADWRITERETRY)
                        throw e;
                    continue;
                }
                break;
            }
        }

        public bool DEBUG_MODE
        {
            get { return DEBUG; }
            set { DEBUG = value; }
        }

        /// <summary>
        /// Converting from array of byte in unsigned short BigEndian
        /// </summary>
        /// <param name="var">var unsigned short in BigEndian</param>
        /// <returns>byte[] big endian</returns>
        public byte[] ReverseBytes(ushort var)
        {
            // On a little-endian host this turns BitConverter's host-order bytes into big-endian,
            // the order the tag registers use. Example: 0x1234 → {0x12, 0x34}.
            byte[] temp = BitConverter.GetBytes(var);
            List<byte> temp1 = new List<byte>(2);
            temp1.AddRange(temp);
            temp1.Reverse();
            return temp1.ToArray();
        }

        public byte[] ReverseBytes(float var)
        {
            byte[] temp = BitConverter.GetBytes(var);
            List<byte> temp1 = new List<byte>(4);
            temp1.AddRange(temp);
            temp1.Reverse();
            return temp1.ToArray();
        }

        /// <summary>
        /// Gives four bytes. ALL_MKT takes elements [2] and [3] as the low word. SAMPLE_STORE_TIME
        /// passes all four and writes two, which for −1 and 0 are FF FF and 00 00.
        /// </summary>
        public byte[] ReverseBytes(int var)
        {
            byte[] temp = BitConverter.GetBytes(var);
            List<byte> temp1 = new List<byte>(4);
            temp1.AddRange(temp);
            temp1.Reverse();
            return temp1.ToArray();
        }

        /// <summary>
        /// Reverse bytes
        /// </summary>
        /// <param name="arrbyte"></param>
        /// <returns></returns>
        public byte[] ReverseBytes(byte[] arrbyte)
        {
            // Reverses a copy held in a list, so the caller's array is left unchanged.
            List<byte> temp1 = new List<byte>();
            temp1.AddRange(arrbyte);
            temp1.Reverse();
            return temp1.ToArray();
        }

        /// <summary>
        /// Writes one control or configuration field and mirrors it into HistoConf or StatusConf.
        /// Read-only members throw ReadOnlyParameterException before the try, unwrapped. Any
        /// failure inside the try, including a logging refusal or a bad gvalue cast, arrives as an
        /// Exception with an empty message. STATUS has no case and does nothing.
        /// </summary>
        private void SetGeneralParam(GeneralParam gparam, object gvalue)
        {
            if (gparam == GeneralParam.ARRHENIUS_VALUE
                || gparam == GeneralParam.ARRHENIUS_ALARM
                || gparam == GeneralParam.BATTERYLEVEL
                || gparam == GeneralParam.ETA_ALARM
                || gparam == GeneralParam.LAST_TEMPERATURE_SAMPLED
                || gparam == GeneralParam.MEANKINETICS_VALUE
                || gparam == GeneralParam.MEANKINETICS_ALARM
                || gparam == GeneralParam.MEMORYFULL_ALARM
                || gparam == GeneralParam.BIN_ALARM
                || gparam == GeneralParam.NUM_SAMPLES
                )
                throw new ReadOnlyParameterException();
            try
            {
                ushort tempShort;
                bool flag;
                byte[] dummy;
                byte[] converted;
                uint tempUint;
                BitFunction bf = new BitFunction();
                string aux = "Low";
                byte[] settings;
                String val;
                byte[] tempR;
                ushort tempUshort;
                bool currentFlag;
                ushort stepChooser;
                bool Arflag;
                bool MKTflag;

                switch (gparam)
                {
                    
                    // Read-modify-write of control bit 1. The mask is added or subtracted only
                    // after testing the bit, so the step sets or clears it without touching other
                    // bits. If the bit already matches, the method returns before writing and
                    // before updating HistoConf.
                    case GeneralParam.BUTTON_ENABLE:
                        flag = (bool)gvalue;

                        tempR = ReadWithRetry(TagInfo.GetSource(), TagInfo,RegisterMemBank, ControlRegisterAddress,2);
                        tempUshort = (ushort)(tempR[0] << 8 | tempR[1]);//LSB/MSB
                        if (flag == true && (tempUshort & ControlRegisterBitMask.ButtonEnable) != ControlRegisterBitMask.ButtonEnable)
                            tempUshort = (ushort)(tempUshort + ControlRegisterBitMask.ButtonEnable);
                        else if (flag == false && ((tempUshort & ControlRegisterBitMask.ButtonEnable) == ControlRegisterBitMask.ButtonEnable))
                            tempUshort = (ushort)(tempUshort - ControlRegisterBitMask.ButtonEnable);
                        else return;
                        // ReverseBytes puts the word back in the big-endian order in which it was
                        // read.
                        WriteWithRetry(TagInfo.GetSource(), TagInfo, RegisterMemBank, ControlRegisterAddress, 2, ReverseBytes(tempUshort));
                        if (flag == true)
                            ((ConfigurationGeneralConf)HistoConf.Items[0]).EnableStartStopButton = true;
                        else
                            ((ConfigurationGeneralConf)HistoConf.Items[0]).EnableStartStopButton = false;
                        break;
                    case GeneralParam.DATE:
                        DateTime date = (DateTime)gvalue;
                        dummy = ConvertToUnixTimestamp(date);
                        converted = new byte[4];
                        // ConvertToUnixTimestamp gives the high word first, but the tag stores the
                        // low word first. Example: 86400 = {00,01,51,80} is written as
                        // {0x51,0x80,0x00,0x01}.
                        converted[0] = dummy[2];
                        converted[1] = dummy[3];
                        converted[2] = dummy[0];
                        converted[3] = dummy[1];
                        // The logging check comes after the bytes are built, and a refusal leaves
                        // both the tag and StatusConf unchanged.
                        if (IsLogging() == false)
                        
                            WriteWithRetry(TagInfo.GetSource(), TagInfo,RegisterMemBank, InitDateLowAddress, 4, converted);
                        else throw new Exception("Cannot set param during the logging activity.Stop log and retry.");
                        StatusConf.DATE = (DateTime)gvalue;
                        break;
                    case GeneralParam.ETA:
                        // gvalue must be a decimal string of seconds, parsed as uint.
                        // GetGeneralParam(ETA) and getETA read the same four bytes back.
                        tempUint = uint.Parse((string)gvalue);
                        dummy = BitConverter.GetBytes(tempUint);
                        converted = new byte[4];
                        // Both branches produce the low word first, with each word big-endian.
                        // Example on a little-endian host: 0x00012345 → GetBytes {45,23,01,00} →
                        // written as {23,45,00,01}.
                        if (BitConverter.IsLittleEndian)
                        {
                            converted[0] = dummy[1];
                            converted[1] = dummy[0];
                            converted[2] = dummy[3];
                            converted[3] = dummy[2];
                        }
                        else
                        {
                            converted[0] = dummy[2];
                            converted[1] = dummy[3];
                            converted[2] = dummy[0];
                            converted[3] = dummy[1];
                        }
                        
                        if (IsLogging() == false)
                            WriteWithRetry(TagInfo.GetSource(), TagInfo,RegisterMemBank, ETALowAddress, 4, converted);
                        else throw new Exception("Cannot set param during the logging activity.Stop log and retry.");
                        ((ConfigurationGeneralConf)HistoConf.Items[0]).ETA = gvalue.ToString();
                        break;
                    // Control bit 0 with the same set-or-clear test as BUTTON_ENABLE; the write is
                    // refused while the tag is logging.
                    case GeneralParam.RESET_MEMORY:
                        flag = (bool)gvalue;

                        dummy = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, ControlRegisterAddress, 2);
                        tempShort = (ushort)(dummy[0] << 8 | dummy[1]);//LSB/MSB

                        if (flag == true && ((tempShort & ControlRegisterBitMask.ResetMemory) != ControlRegisterBitMask.ResetMemory))
                            tempShort = (ushort)(tempShort + ControlRegisterBitMask.ResetMemory);
                        else if (flag == false && ((tempShort & ControlRegisterBitMask.ResetMemory) == ControlRegisterBitMask.ResetMemory))
                            tempShort = (ushort)(tempShort - ControlRegisterBitMask.ResetMemory);
                        else return;
                        if (IsLogging() == false)
                            WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                                RegisterMemBank, ControlRegisterAddress, 2, ReverseBytes(tempShort));
                        else throw new Exception("Cannot set param during the logging activity.Stop log and retry.");

                        // StatusConf.RESET_MEMORY ignores assignments once it is true, so false
                        // here only has an effect if it was never true.
                        if (flag == true)
                            StatusConf.RESET_MEMORY = true;
                        else
                            StatusConf.RESET_MEMORY = false;
                        break;
                    // gvalue must be "Low", "Mid" or "High", and any other string falls back to
                    // the Low pattern. Only bits 4 and 5 of settings[1], the low byte, are
                    // changed. The raw bytes are written back in the order they were read, so no
                    // reordering is needed.
                    case GeneralParam.RF_SENSITIVITY:
                        val = (string)gvalue;
                        tempUshort = ControlRegisterBitMask.RadioSensLow;
                        switch (val)
                        {
                            case "Low":
                                
                                tempUshort = ControlRegisterBitMask.RadioSensLow;
                                break;
                            case "Mid":
                                tempUshort = ControlRegisterBitMask.RadioSensMedium;
                                break;
                            case "High":
                                tempUshort = ControlRegisterBitMask.RadioSensHigh;
                                break;

                        }

                        settings = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, ControlRegisterAddress, 2);
                        // Low = bit 5 clear and bit 4 set, Mid = bit 5 set and bit 4 clear, High =
                        // both set, matching the masks 0x10, 0x20 and 0x30.
                        if (tempUshort == ControlRegisterBitMask.RadioSensLow)
                        {
                            settings[1] = new BitFunction().SetBitFlag(settings[1], 5, 0);
                            settings[1] = new BitFunction().SetBitFlag(settings[1], 4, 1);
                            aux = powerRF[0]; //"Low";
                        }
                        if (tempUshort == ControlRegisterBitMask.RadioSensMedium)
                        {
                            aux = powerRF[1]; //"Mid";
                            settings[1] = new BitFunction().SetBitFlag(settings[1], 5, 1);
                            settings[1] = new BitFunction().SetBitFlag(settings[1], 4, 0);
                        }
                        if (tempUshort == ControlRegisterBitMask.RadioSensHigh)
                        {
                            aux = powerRF[2]; //"High";
                            settings[1] = new BitFunction().SetBitFlag(settings[1], 5, 1);
                            settings[1] = new BitFunction().SetBitFlag(settings[1], 4, 1);
                        }

                        if (IsLogging() == false)
                            WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                                RegisterMemBank, ControlRegisterAddress, 2, settings);
                        else throw new Exception("Cannot set param during the logging activity.Stop log and retry.");

                        ((ConfigurationGeneralConf)HistoConf.Items[0]).RFSensitivity = aux;
                        break;
                    // Parses gvalue's text as ushort, so either a string or a number works, and
                    // values outside 0 to 65535 throw a wrapped exception. getShippingDate adds
                    // this value in seconds when StartDelayEnable is set.
                    case GeneralParam.SAMPLING_DELAY:
                        stepChooser = ushort.Parse(gvalue.ToString());
                        if (IsLogging() == false)
                            WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                                RegisterMemBank, SamplingDelayAddress, 2,
                                                ReverseBytes(stepChooser));
                        else throw new Exception("Cannot set param during the logging activity.Stop log and retry.");

                        ((ConfigurationGeneralConf)HistoConf.Items[0]).StartDelay = stepChooser.ToString();
                        break;
                    // Control bit 3 with the same set-or-clear test; returns without writing when
                    // the bit is already as requested.
                    case GeneralParam.SAMPLING_DELAY_ENABLE:
                        flag = (bool)gvalue;

                        settings = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, ControlRegisterAddress, 2);

                        tempUshort = (ushort)(settings[0] << 8 | settings[1]);//LSB/MSB
                        currentFlag = ((tempUshort & ControlRegisterBitMask.StartDelayEnable) == ControlRegisterBitMask.StartDelayEnable);

                        if (flag == true && currentFlag == false)
                            tempUshort = (ushort)(tempUshort + ControlRegisterBitMask.StartDelayEnable);
                        else if (flag == false && currentFlag != false)
                            tempUshort = (ushort)(tempUshort - ControlRegisterBitMask.StartDelayEnable);
                        else return;

                        if (IsLogging() == false)
                            WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                                RegisterMemBank, ControlRegisterAddress, 2, ReverseBytes(tempUshort));
                        else throw new Exception("Cannot set param during the logging activity.Stop log and retry.");
                        if (flag == true)
                            ((ConfigurationGeneralConf)HistoConf.Items[0]).StartDelayEnable = true;
                        else
                            ((ConfigurationGeneralConf)HistoConf.Items[0]).StartDelayEnable = false;
                        break;
                    // Control bit 2, changed only when the requested state differs from the tag's.
                    // Exactly one IsLogging call runs after the first read, so this case always
                    // costs two tag reads. Starting a running logger or stopping a stopped one
                    // writes nothing.
                    case GeneralParam.START_LOGGING:
                        flag = (bool)gvalue;

                        tempR = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, ControlRegisterAddress, 2);

                        if (flag == true && IsLogging() == false)
                            tempR[1] = new BitFunction().SetBitFlag(tempR[1], 2, 1);
                        else if (flag == false && IsLogging() == true)
                            tempR[1] = new BitFunction().SetBitFlag(tempR[1], 2, 0);
                        else return;
                        WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                            RegisterMemBank, ControlRegisterAddress, 2, tempR);

                       
                        // Reached only after a write, so StatusConf reflects a state that was
                        // actually sent.
                        StatusConf.START_LOGGING = flag;
                        break;
                    // Writes 0xFFFF or 0x0000 to the time-store word.
                    // GetGeneralParam(SAMPLE_STORE_TIME) treats only 0xFFFF as true, while
                    // isDataStampStored and GetGeneralHisto(ALL_BIN_ENA) treat any non-zero word
                    // as true.
                    case GeneralParam.SAMPLE_STORE_TIME:
                        flag = (bool)gvalue;
                       
                            if (flag == true)
                                tempShort = 0xFFFF;
                            else
                                tempShort = 0x0000;
                            // (int)(short)0xFFFF is −1, so ReverseBytes(int) yields FF FF FF FF,
                            // and 0 yields four zero bytes; the write asks for two of them.
                            if (IsLogging() == false)
                                WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                                    RegisterMemBank, BinEnableTimeStoreAddress, 2, ReverseBytes((int)(short)tempShort));
                            else throw new Exception("Cannot modify during logging");

                            ((ConfigurationGeneralConf)HistoConf.Items[0]).StoreSampleTime = flag;
                        break;
                    // Control bit 7 with the same set-or-clear test, refused while logging.
                    // HistoConf's Arrhenius section is updated only after a write.
                    case GeneralParam.ARRHENIUS_ENABLE:
                        flag = (bool)gvalue;

                        dummy = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, ControlRegisterAddress, 2);
                        tempShort = (ushort)(dummy[0] << 8 | dummy[1]);//LSB/MSB

                        Arflag = ((tempShort & ControlRegisterBitMask.ArrheniusEnable) == ControlRegisterBitMask.ArrheniusEnable);
                        if (flag == true && Arflag != true)
                            tempShort = (ushort)(tempShort + ControlRegisterBitMask.ArrheniusEnable);
                        else if (flag == false && Arflag != false)
                            tempShort = (ushort)(tempShort - ControlRegisterBitMask.ArrheniusEnable);
                        else return;
                        if (IsLogging() == false)
                            WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                                RegisterMemBank, ControlRegisterAddress, 2, ReverseBytes(tempShort));
                        else throw new Exception("Cannot set param during the logging activity.Stop log and retry.");
                        if (flag == true)
                            ((ConfigurationArrhenius)HistoConf.Items[1]).EnableArrhenius = true;
                        else
                            ((ConfigurationArrhenius)HistoConf.Items[1]).EnableArrhenius = false;
                        break;
                    // Control bit 6, handled like ARRHENIUS_ENABLE, with the result mirrored into
                    // the mean-kinetics section of HistoConf.
                    case GeneralParam.MEANKINETICS_ENABLE:
                        flag = (bool)gvalue;

                        dummy = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, ControlRegisterAddress, 2);
                        tempShort = (ushort)(dummy[0] << 8 | dummy[1]);//LSB/MSB

                        MKTflag = ((tempShort & ControlRegisterBitMask.MeanKineticsEnable) == ControlRegisterBitMask.MeanKineticsEnable);
                        if (flag == true && MKTflag != true)
                            tempShort = (ushort)(tempShort + ControlRegisterBitMask.MeanKineticsEnable);
                        else if (flag == false && MKTflag != false)
                            tempShort = (ushort)(tempShort - ControlRegisterBitMask.MeanKineticsEnable);
                        else return;
                        if (IsLogging() == false)
                            WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                                RegisterMemBank, ControlRegisterAddress, 2, ReverseBytes(tempShort));
                        else throw new Exception("Cannot set param during the logging activity.Stop log and retry.");
                        if (flag == true)
                            ((ConfigurationMeanKinetics)HistoConf.Items[2]).EnableMKT = true;
                        else
                            ((ConfigurationMeanKinetics)HistoConf.Items[2]).EnableMKT = false;
                        break;


                    // Rebuilds the low byte of the control word in one read-modify-write: bit 1
                    // button, bit 3 start delay, bits 4 and 5 RF sensitivity, bit 6 mean kinetics,
                    // bit 7 Arrhenius. Bits 0 and 2 and the high byte keep the values read. The
                    // word is written even if no bit changes.
                    case GeneralParam.CONF_CONTROL:
                        Conf_Control tempConfControl = (Conf_Control)gvalue;

                        settings = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                RegisterMemBank, ControlRegisterAddress, 2);

                        bf = new BitFunction();
                        // Each Specified flag follows its value, so XmlSerializer leaves
                        // EnableStartStopButton out of the XML when it is false.
                        settings[1] = bf.SetBitFlag(settings[1], 1, tempConfControl.startButtonEnable ? 1 : 0);
                        ((ConfigurationGeneralConf)HistoConf.Items[0]).EnableStartStopButton = tempConfControl.startButtonEnable;
                        ((ConfigurationGeneralConf)HistoConf.Items[0]).EnableStartStopButtonSpecified = tempConfControl.startButtonEnable;
                        settings[1] = bf.SetBitFlag(settings[1], 3, tempConfControl.delayStartEnable ? 1 : 0);
                        ((ConfigurationGeneralConf)HistoConf.Items[0]).StartDelayEnable = tempConfControl.delayStartEnable;
                        stepChooser = tempConfControl.RFSens;
                        // RFSens 1, 2 and 3 set the field to 01, 10 and 11. Any other value leaves
                        // bits 4 and 5 and HistoConf.RFSensitivity as they were.
                        switch (stepChooser)
                        {
                            case 1:
                                settings[1] = bf.SetBitFlag(settings[1], 4, 1);
                                settings[1] = bf.SetBitFlag(settings[1], 5, 0);
                                ((ConfigurationGeneralConf)HistoConf.Items[0]).RFSensitivity = powerRF[0]; //"Low";
                                break;
                            case 2:
                                settings[1] = bf.SetBitFlag(settings[1], 4, 0);
                                settings[1] = bf.SetBitFlag(settings[1], 5, 1);
                                ((ConfigurationGeneralConf)HistoConf.Items[0]).RFSensitivity = powerRF[1]; //"Mid";
                                break;
                            case 3:
                                settings[1] = bf.SetBitFlag(settings[1], 4, 1);
                                settings[1] = bf.SetBitFlag(settings[1], 5, 1);
                                ((ConfigurationGeneralConf)HistoConf.Items[0]).RFSensitivity = powerRF[2]; // "High";
                                break;
                        }

                        // Bit 6 comes from mktEnable and bit 7 from arrheniusEnable; the HistoConf
                        // lines in between only update the cache.
                        settings[1] = bf.SetBitFlag(settings[1], 6, tempConfControl.mktEnable ? 1 : 0);
                        ((ConfigurationArrhenius)HistoConf.Items[1]).EnableArrhenius = tempConfControl.arrheniusEnable;
                        ((ConfigurationArrhenius)HistoConf.Items[1]).EnableArrheniusSpecified = tempConfControl.arrheniusEnable;
                        settings[1] = bf.SetBitFlag(settings[1], 7, tempConfControl.arrheniusEnable ? 1 : 0);
                        ((ConfigurationMeanKinetics)HistoConf.Items[2]).EnableMKT = tempConfControl.mktEnable;
                        ((ConfigurationMeanKinetics)HistoConf.Items[2]).EnableMKTSpecified = tempConfControl.mktEnable;
                        WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                            RegisterMemBank, ControlRegisterAddress, 2, settings);
                        break;
                }
               
            }
            catch (Exception ex)
            {
                throw new Exception("", ex);
            }
        }


        /// <summary>
        /// Reads one field and returns it boxed. Flags come back as bool; temperatures and the
        /// Arrhenius value as float. NUM_SAMPLES, STATUS, SAMPLING_DELAY, BATTERYLEVEL and the raw
        /// time-store word come back as ushort, ETA as uint, DATE as DateTime and CONF_CONTROL as
        /// Conf_Control. Callers must unbox to exactly that type. There is no try block, so
        /// ReadWithRetry's exception reaches the caller directly.
        /// </summary>
        private object GetGeneralParam(GeneralParam gparam)
        {
            Object tempResult = null;
            byte[] data;
            ushort result;
            bool flag;
            byte[] dummy;
            float rResult;
            byte[] converted;
            string aux;
            Conf_Control tempConfControl;
            BitFunction bf;
            ushort Linear_value;
            switch (gparam)
            {
                case GeneralParam.ARRHENIUS_ALARM:

                    data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                          RegisterMemBank, StatusRegisterAddress, 2);

                    result = (ushort)(data[0] << 8 | data[1]);//LSB/MSB
                    // The alarm is taken from one bit of the status word, read fresh for this
                    // call.
                    flag = ((result & StatusRegisterBitMask.ArrheniusAlarm) == StatusRegisterBitMask.ArrheniusAlarm);
                    tempResult = flag;
                    break;
                case GeneralParam.ARRHENIUS_ENABLE:
                    data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                          RegisterMemBank, ControlRegisterAddress, 2);
                    result = (ushort)(data[0] << 8 | data[1]);//LSB/MSB
                    flag = ((result & ControlRegisterBitMask.ArrheniusEnable) == ControlRegisterBitMask.ArrheniusEnable);
                    ((ConfigurationArrhenius)HistoConf.Items[1]).EnableArrhenius = flag;
                    tempResult = flag;
                    break;
                case GeneralParam.ARRHENIUS_VALUE:

                    data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, ShelfTempAddress, 4);

                    dummy = new byte[4];
                    // The four bytes hold a float with the low word first. Swapping within each
                    // word gives the little-endian byte order BitConverter.ToSingle expects on a
                    // little-endian host.
                    dummy[0] = data[1];
                    dummy[1] = data[0];
                    dummy[2] = data[3];
                    dummy[3] = data[2];
                    rResult = BitConverter.ToSingle(dummy, 0);
                    StatusConf.ARRHENIUS_VALUE = rResult;
                    tempResult = rResult;
                    break;
                case GeneralParam.BATTERYLEVEL:

                    data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                          RegisterMemBank, StatusRegisterAddress, 2);
                    result = (ushort)(data[0] << 8 | data[1]);//LSB/MSB
                    if ((result & StatusRegisterBitMask.BatteryMid) == StatusRegisterBitMask.BatteryMid)
                        tempResult = StatusRegisterBitMask.BatteryMid;
                    else if ((result & StatusRegisterBitMask.BatteryLow) == StatusRegisterBitMask.BatteryLow)
                        tempResult = StatusRegisterBitMask.BatteryLow;
                    else if ((result & StatusRegisterBitMask.BatteryHigh) == StatusRegisterBitMask.BatteryHigh)
                        tempResult = StatusRegisterBitMask.BatteryHigh;
                    else tempResult = StatusRegisterBitMask.BatteryEmpty;
                    // The boxed battery value is one of the StatusRegisterBitMask battery
                    // constants and is also stored in StatusConf.
                    StatusConf.LEVEL_BATTERY = (ushort)tempResult;
                    break;
                case GeneralParam.BUTTON_ENABLE:
                    data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                          RegisterMemBank, ControlRegisterAddress, 2);
                    result = (ushort)(data[0] << 8 | data[1]);//LSB/MSB
                    flag = ((result & ControlRegisterBitMask.ButtonEnable) == ControlRegisterBitMask.ButtonEnable);
               
                    tempResult = flag;
                    ((ConfigurationGeneralConf)HistoConf.Items[0]).EnableStartStopButton = flag;
                    break;
                case GeneralParam.DATE:
                    data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                          RegisterMemBank, InitDateLowAddress, 4);
                    converted = new byte[4];
                    // Reads the same bytes SetGeneralParam(DATE) writes and reorders them from low
                    // word first into big-endian for the converter.
                    converted[0] = data[2];
                    converted[1] = data[3];
                    converted[2] = data[0];
                    converted[3] = data[1];
                    tempResult = ConvertFromUnixTimestamp(converted);
                    
                    StatusConf.DATE = (DateTime)tempResult;
                    break;
                case GeneralParam.ETA:
                    data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                          RegisterMemBank, ETALowAddress, 4);
                    converted = new byte[4];
                    if (BitConverter.IsLittleEndian)
                    {
                        // Inverse of the ETA writer: on a little-endian host, {23,45,00,01} →
                        // {00,01,23,45} → 0x00012345. The value is returned as raw uint seconds;
                        // getETA gives the DateTime form.
                        converted[0] = data[2];
                        converted[1] = data[3];
                        converted[2] = data[0];
                        converted[3] = data[1];
                    }
                    else {
                        converted[0] = data[0];
                        converted[1] = data[1];
                        converted[2] = data[2];
                        converted[3] = data[3];
                            }
                    tempResult = ((uint)converted[0] << 24 | (uint)converted[1] << 16 | (uint)converted[2] << 8 | (uint)converted[3]);
                    ((ConfigurationGeneralConf)HistoConf.Items[0]).ETA = ((uint)tempResult).ToString();
                    break;
                case GeneralParam.ETA_ALARM:
                    data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                          RegisterMemBank, StatusRegisterAddress, 2);
                    result = BitConverter.ToUInt16(data, 0);
                    flag = ((result & StatusRegisterBitMask.ETAAlarm) == StatusRegisterBitMask.ETAAlarm);
                    tempResult = flag;
                    StatusConf.ALARM_ETA = flag;
                    break;
                case GeneralParam.BIN_ALARM:
                    data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                          RegisterMemBank, StatusRegisterAddress, 2);
                    result = (ushort)(data[0] << 8 | data[1]);//LSB/MSB
                    // This member reports the histogram-threshold bit of the status word; per-bin
                    // alarms come from GetBinAlarms.
                    flag = ((result & StatusRegisterBitMask.HistoThreshold) == StatusRegisterBitMask.HistoThreshold);
                    tempResult = flag;
                    StatusConf.ALARM_HISTOGRAM_THRESHOLD = flag;
                    break;
                case GeneralParam.LAST_TEMPERATURE_SAMPLED:

                    data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                          RegisterMemBank, LastSampleAddress, 2);
                    result = (ushort)(data[0] << 8 | data[1]);//LSB/MSB
                    rResult = FixPToFloat(result);
                    StatusConf.LAST_TEMPERATURE = rResult;
                    tempResult = rResult;
                    break;
                case GeneralParam.MEANKINETICS_ALARM:

                    data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                          RegisterMemBank, StatusRegisterAddress, 2);
                    result = (ushort)(data[0] << 8 | data[1]);//LSB/MSB
                    flag = ((result & StatusRegisterBitMask.MeanKineticsAlarm) == StatusRegisterBitMask.MeanKineticsAlarm);
                    tempResult = flag;
                    StatusConf.ALARM_MEANKINETICS = flag;
                    break;
                case GeneralParam.MEANKINETICS_ENABLE:

                    data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                          RegisterMemBank, ControlRegisterAddress, 2);
                    result = (ushort)(data[0] << 8 | data[1]);//LSB/MSB
                    flag = ((result & ControlRegisterBitMask.MeanKineticsEnable) == ControlRegisterBitMask.MeanKineticsEnable);
                    tempResult = flag;
                    ((ConfigurationMeanKinetics)HistoConf.Items[2]).EnableMKT = flag;
                    break;
                case GeneralParam.MEANKINETICS_VALUE:

                    data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, MKTTempAddress, 2);

                    // A two-byte fixed-point temperature, unlike ARRHENIUS_VALUE, which is a
                    // four-byte float.
                    rResult = FixPToFloat((ushort)(data[0] << 8 | data[1]));
                    tempResult = rResult;
                    StatusConf.MKT_VALUE = rResult;
                    break;
                case GeneralParam.MEMORYFULL_ALARM:

                    data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                          RegisterMemBank, StatusRegisterAddress, 2);
                    result = (ushort)(data[0] << 8 | data[1]);//LSB/MSB
                    flag = ((result & StatusRegisterBitMask.MemoryFull) == StatusRegisterBitMask.MemoryFull);
                    tempResult = flag;
                    StatusConf.MEMORY_FULL = flag;
                    break;
                case GeneralParam.NUM_SAMPLES:

                    data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                          RegisterMemBank, SamplesNumsAddress, 2);
                    result = (ushort)(data[0] << 8 | data[1]);//LSB/MSB
                    tempResult = result;
                    StatusConf.NUM_SAMPLES = result;
                    break;
                case GeneralParam.RESET_MEMORY:

                    data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                          RegisterMemBank, ControlRegisterAddress, 2);
                    result = (ushort)(data[0] << 8 | data[1]);//LSB/MSB
                    flag = ((result & ControlRegisterBitMask.ResetMemory) == ControlRegisterBitMask.ResetMemory);
                    tempResult = flag;
                    StatusConf.RESET_MEMORY = flag;
                    break;
                case GeneralParam.RF_SENSITIVITY:
                    aux = "Low";
                    data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, ControlRegisterAddress, 2);
                    result = (ushort)(data[0] << 8 | data[1]);

                    // Masking with RadioSensHigh (0x30) isolates bits 4 and 5 before each
                    // comparison. Example: 0x0024 & 0x30 = 0x20 → "Mid". When both bits are clear
                    // no branch matches, so the result is null and HistoConf records "Low".
                    if ((result & ControlRegisterBitMask.RadioSensHigh) == ControlRegisterBitMask.RadioSensLow)
                    {
                        aux = powerRF[0];
                        tempResult = ControlRegisterBitMask.RadioSensLow;
                    }
                    if ((result & ControlRegisterBitMask.RadioSensHigh) == ControlRegisterBitMask.RadioSensMedium)
                    {
                        aux = powerRF[1];
                        tempResult = ControlRegisterBitMask.RadioSensMedium;
                    }
                    if ((result & ControlRegisterBitMask.RadioSensHigh) == ControlRegisterBitMask.RadioSensHigh)
                    {
                        aux = powerRF[2];
                        tempResult = ControlRegisterBitMask.RadioSensHigh;
                    }
                    ((ConfigurationGeneralConf)HistoConf.Items[0]).RFSensitivity = aux;
                    break;
                case GeneralParam.SAMPLE_STORE_TIME:
                        data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                              RegisterMemBank, BinEnableTimeStoreAddress, 2);
                        tempResult = BitConverter.ToUInt16(data, 0);
                       // Compares only against 0xFFFF, whose value does not depend on byte order.
                       // The boxed result is the raw ushort, and the flag goes only into
                       // HistoConf.
                       if ((ushort)tempResult == 0xFFFF)
                            flag = true;
                        else flag = false;
                    ((ConfigurationGeneralConf)HistoConf.Items[0]).StoreSampleTime = flag;
                    break;
                case GeneralParam.SAMPLING_DELAY:
                    data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                          RegisterMemBank, SamplingDelayAddress, 2);
                    result = (ushort)(data[0] << 8 | data[1]);
                    // The delay is returned boxed as ushort and stored in HistoConf as text,
                    // matching how SetGeneralParam parses it.
                    tempResult = result;
                    ((ConfigurationGeneralConf)HistoConf.Items[0]).StartDelay = result.ToString();
                    break;
                case GeneralParam.SAMPLING_DELAY_ENABLE:

                    data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, ControlRegisterAddress, 2);
                    result = (ushort)(data[0] << 8 | data[1]);//LSB/MSB
                    flag = ((result & ControlRegisterBitMask.StartDelayEnable) == ControlRegisterBitMask.StartDelayEnable);
                    tempResult = flag;
                    ((ConfigurationGeneralConf)HistoConf.Items[0]).StartDelayEnable = flag;
                    break;

                case GeneralParam.START_LOGGING:
                    data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                          RegisterMemBank, ControlRegisterAddress, 2);
                    result = (ushort)(data[0] << 8 | data[1]);
                    flag = ((result & ControlRegisterBitMask.StartLogging) == ControlRegisterBitMask.StartLogging);
                    tempResult = flag;
                    StatusConf.START_LOGGING = flag;
                    break;
                case GeneralParam.CONF_CONTROL:
                    data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                          RegisterMemBank, ControlRegisterAddress, 2);
                    tempConfControl = new Conf_Control();
                    bf = new BitFunction();

                    // All flags come from data[1], the low byte of the control word. The Specified
                    // flags copy the values, so false entries are left out of the XML.
                    tempConfControl.arrheniusEnable = bf.GetBitFlag(data[1], 7) == 1;
                    ((ConfigurationArrhenius)HistoConf.Items[1]).EnableArrhenius = tempConfControl.arrheniusEnable;
                    ((ConfigurationArrhenius)HistoConf.Items[1]).EnableArrheniusSpecified = tempConfControl.arrheniusEnable;
                    tempConfControl.delayStartEnable = bf.GetBitFlag(data[1], 3) == 1;
                    ((ConfigurationGeneralConf)HistoConf.Items[0]).StartDelayEnable = tempConfControl.delayStartEnable;
                    tempConfControl.mktEnable = bf.GetBitFlag(data[1], 6) == 1;
                    ((ConfigurationMeanKinetics)HistoConf.Items[2]).EnableMKT = tempConfControl.mktEnable;
                    ((ConfigurationMeanKinetics)HistoConf.Items[2]).EnableMKTSpecified = tempConfControl.mktEnable;
                    tempConfControl.startButtonEnable = bf.GetBitFlag(data[1], 1) == 1;
                    ((ConfigurationGeneralConf)HistoConf.Items[0]).EnableStartStopButton = tempConfControl.startButtonEnable;
                    ((ConfigurationGeneralConf)HistoConf.Items[0]).EnableStartStopButtonSpecified = tempConfControl.startButtonEnable;
                    // Linear_value = 2 × bit 5 + bit 4, the RF field as a number. Example: bit 5 =
                    // 1 and bit 4 = 0 → 2 → "Mid". For 0, HistoConf gets "Low" but RFSens is
                    // returned as 0.
                    Linear_value = (ushort)((Math.Pow(2, 1)) * bf.GetBitFlag(data[1], 5) + (Math.Pow(2, 0)) * bf.GetBitFlag(data[1], 4));

                    switch (Linear_value)
                    {
                        case 1:
                            ((ConfigurationGeneralConf)HistoConf.Items[0]).RFSensitivity = powerRF[0]; //"Low";
                            break;
                        case 2:
                            ((ConfigurationGeneralConf)HistoConf.Items[0]).RFSensitivity = powerRF[1]; //"Mid";
                            break;
                        case 3:
                            ((ConfigurationGeneralConf)HistoConf.Items[0]).RFSensitivity = powerRF[2]; // "High";
                            break;
                        default:
                            ((ConfigurationGeneralConf)HistoConf.Items[0]).RFSensitivity = powerRF[0]; //"Low";
                            break;
                    }
                    tempConfControl.RFSens = Linear_value;
                    tempResult = tempConfControl;
                    break;
                case GeneralParam.STATUS:
                    data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                          RegisterMemBank, StatusRegisterAddress, 2);
                    result = (ushort)(data[0] << 8 | data[1]); //LSB/MSB
                    // The raw status word, decoded by GetStatusInfo and GetPreliminaryInfo.
                    tempResult = result;
                    break;
            }

            return tempResult;

        }


        #region Histo GET AND SET FUNCTIONS



        /// <summary>
        /// Writes Arrhenius, mean-kinetics and bin-table parameters. Single-field cases take a
        /// string and parse it with the current culture, while the ALL_* cases take the matching
        /// struct. None of these cases calls IsLogging. Failures inside the switch are wrapped in
        /// an Exception with an empty message, but an unsupported member throws before the try.
        /// </summary>
        private void SetGeneralHisto(HistoParam ghparam, object value)
        {
            if (ghparam != HistoParam.ALL_ARRHENIUS
                && ghparam != HistoParam.ARRHENIUS_Q10
                && ghparam != HistoParam.ARRHENIUS_REFTIME
                && ghparam != HistoParam.ARRHENIUS_THRESHOLD
                && ghparam != HistoParam.ALL_MKT
                && ghparam != HistoParam.MEANKINETICS_EN_ACTV
                && ghparam != HistoParam.MEANKINETICS_THRESHOLD
                && ghparam != HistoParam.ALL_HL_THRS_SI
                && ghparam != HistoParam.ALL_BIN_ENA)

                throw new Exception("Parameter not correct");
            try
            {

                byte[] converted_arr;
                byte[] fourByte;
                ARRHENIUS_Param tempArrheniusParam;
                MKT_Param tempMKTParam;
                Bin_Ena_Bits tempBinEnableParam;
                int nbins;
                BitFunction bf;
                int k, p;
                byte[] converted_bin_store;
                byte[] final1;
                int l, t, i;
                ConfigurationBinsBin[] iBin;
                Bin_Hi_Thrs_Si tempBinHlSi;
                byte[] converted_hl_thr_si;
                byte[] transferConverted;
                int j;
                switch (ghparam)
                {
                    case HistoParam.ARRHENIUS_Q10:
                        // The float's bytes are written with the low word first and each word
                        // big-endian. Example: 2.0f = 0x40000000, little-endian {00,00,00,40},
                        // written as {00,00,40,00}.
                        converted_arr = BitConverter.GetBytes(float.Parse((string)value));
                        fourByte = new byte[4];
                        fourByte[0] = converted_arr[1];
                        fourByte[1] = converted_arr[0];
                        fourByte[2] = converted_arr[3];
                        fourByte[3] = converted_arr[2];
                        WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                                RegisterMemBank, Shelf_Q10_TempLowAddress, 4, fourByte);
                        ((ConfigurationArrhenius)HistoConf.Items[1]).ShelfQ10 = (string)value;
                        break;
                    case HistoParam.ARRHENIUS_REFTIME:
                        // short.Parse accepts −32768 to 32767. ReverseBytes(byte[]) turns the
                        // little-endian pair into big-endian, the same order ALL_ARRHENIUS uses
                        // for refTime.
                        converted_arr = BitConverter.GetBytes(short.Parse((string)value));
                        WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                                RegisterMemBank, ShelfRefTimeAddress, 2, ReverseBytes(converted_arr));
                        ((ConfigurationArrhenius)HistoConf.Items[1]).ShelfRefTime = (string)value;
                        break;
                    case HistoParam.ARRHENIUS_THRESHOLD:
                        converted_arr = BitConverter.GetBytes(short.Parse((string)value));
                        WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                                RegisterMemBank, ShelfLifeThresholdAddress, 2, ReverseBytes(converted_arr));
                        ((ConfigurationArrhenius)HistoConf.Items[1]).ShelfThreshold = (string)value;
                        break;


                    case HistoParam.MEANKINETICS_EN_ACTV:
                        converted_arr = BitConverter.GetBytes(float.Parse((string)value));
                        fourByte = new byte[4];
                        fourByte[0] = converted_arr[1];
                        fourByte[1] = converted_arr[0];
                        fourByte[2] = converted_arr[3];
                        fourByte[3] = converted_arr[2];
                        WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                                RegisterMemBank, MKTActiveEnergyLowAddress, 4, fourByte);
                        ((ConfigurationMeanKinetics)HistoConf.Items[2]).EnergyActivation = (string)value;
                        break;
                    case HistoParam.MEANKINETICS_THRESHOLD:
                        // The fixed-point word from FloatToFixP is cast to short only to reuse
                        // BitConverter; the two bytes are the same word, written big-endian.
                        converted_arr = BitConverter.GetBytes((short)(FloatToFixP(float.Parse((string)value))));
                        WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                                RegisterMemBank, MKTThresholdAddress, 2, ReverseBytes(converted_arr));
                        ((ConfigurationMeanKinetics)HistoConf.Items[2]).MKTThreshold = (string)value;
                        break;
                    // Builds the 8-byte block: Q10 low word first, then refTime and threshold
                    // big-endian, and sends it with one write covering all three fields. Example:
                    // refTime 24 becomes {0x00, 0x18}. HistoConf gets the ToString form of each
                    // value.
                    case HistoParam.ALL_ARRHENIUS:
                        tempArrheniusParam = (ARRHENIUS_Param)value;
                        converted_arr = BitConverter.GetBytes(tempArrheniusParam.Q10);
                        fourByte = new byte[8];
                        fourByte[0] = converted_arr[1];
                        fourByte[1] = converted_arr[0];
                        fourByte[2] = converted_arr[3];
                        fourByte[3] = converted_arr[2];
                        converted_arr = ReverseBytes(tempArrheniusParam.refTime);
                        fourByte[4] = converted_arr[0];
                        fourByte[5] = converted_arr[1];
                        converted_arr = ReverseBytes(tempArrheniusParam.threshold);
                        fourByte[6] = converted_arr[0];
                        fourByte[7] = converted_arr[1];
                        WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                            RegisterMemBank, Shelf_Q10_TempLowAddress, 8, fourByte);
                        ((ConfigurationArrhenius)HistoConf.Items[1]).ShelfQ10 = tempArrheniusParam.Q10.ToString();
                        ((ConfigurationArrhenius)HistoConf.Items[1]).ShelfRefTime = (tempArrheniusParam.refTime).ToString();
                        ((ConfigurationArrhenius)HistoConf.Items[1]).ShelfThreshold = tempArrheniusParam.threshold.ToString();

                        break;
                    // Bytes 0 to 3 are EnActv, low word first. Bytes 4 and 5 are the low 16 bits
                    // of the fixed-point threshold, taken as elements [2] and [3] of the
                    // big-endian int. Example: 25.0 → 800 = 0x0320 → {00,00,03,20} → {03,20}.
                    case HistoParam.ALL_MKT:
                        tempMKTParam = (MKT_Param)value;
                        converted_arr = BitConverter.GetBytes(tempMKTParam.EnActv);
                        fourByte = new byte[6];
                        {
                            fourByte[0] = converted_arr[1];
                            fourByte[1] = converted_arr[0];
                            fourByte[2] = converted_arr[3];
                            fourByte[3] = converted_arr[2];
                            converted_arr = ReverseBytes((int)((short)(FloatToFixP(tempMKTParam.thresTemp))));
                            fourByte[4] = converted_arr[2];
                            fourByte[5] = converted_arr[3];

                        }
                        WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                            RegisterMemBank, MKTActiveEnergyLowAddress, 6, fourByte);
                        ((ConfigurationMeanKinetics)HistoConf.Items[2]).EnergyActivation = tempMKTParam.EnActv.ToString();
                        ((ConfigurationMeanKinetics)HistoConf.Items[2]).MKTThreshold = tempMKTParam.thresTemp.ToString();
                        break;
                    case HistoParam.ALL_BIN_ENA:
                        tempBinEnableParam = (Bin_Ena_Bits)value;

                        converted_arr = new byte[2];


                        // Packs up to 16 flags into a big-endian word: bin k < 8 goes to bit k of
                        // byte [1], bin k ≥ 8 to bit k − 8 of byte [0], and bins at or beyond
                        // BinEnable.Count are cleared. Example: {true, false, true} → {0x00,
                        // 0x05}.
                        nbins = tempBinEnableParam.BinEnable.Count;
                        bf = new BitFunction();
                        for (k = 0; k < 16; k++)
                        {
                            if (k < 8)
                            {
                                if (k < nbins)
                                    converted_arr[1] = bf.SetBitFlag(converted_arr[1], k, tempBinEnableParam.BinEnable[k] ? 1 : 0);
                                else converted_arr[1] = bf.SetBitFlag(converted_arr[1], k, 0);
                            }
                            else
                            {
                                if (k < nbins)
                                    converted_arr[0] = bf.SetBitFlag(converted_arr[0], k - 8, tempBinEnableParam.BinEnable[k] ? 1 : 0);
                                else converted_arr[0] = bf.SetBitFlag(converted_arr[0], k - 8, 0);
                            }
                        }

                        converted_bin_store = new byte[2];
                        // The store mask uses the count taken from BinEnable, so BinEnableStore
                        // needs at least that many entries or indexing throws a wrapped exception.
                        for (p = 0; p < 16; p++)
                        {
                            if (p < 8)
                            {
                                if (p < nbins)
                                    converted_bin_store[1] = bf.SetBitFlag(converted_bin_store[1], p, tempBinEnableParam.BinEnableStore[p] ? 1 : 0);
                                else converted_bin_store[1] = bf.SetBitFlag(converted_bin_store[1], p, 0);
                            }
                            else
                            {
                                if (p < nbins)
                                    converted_bin_store[0] = bf.SetBitFlag(converted_bin_store[0], p - 8, tempBinEnableParam.BinEnableStore[p] ? 1 : 0);
                                else converted_bin_store[0] = bf.SetBitFlag(converted_bin_store[0], p - 8, 0);
                            }
                        }

                        final1 = new byte[6];
                        final1[0] = converted_arr[0];
                        final1[1] = converted_arr[1];
                        final1[2] = converted_bin_store[0];
                        final1[3] = converted_bin_store[1];
                        // The third word is a copy of the store mask when timestamps are on, and 0
                        // when they are off.
                        if (tempBinEnableParam.timeStampStore)
                        {
                            final1[4] = converted_bin_store[0];
                            final1[5] = converted_bin_store[1];
                        }
                        else
                        {
                            final1[4] = 0x00;
                            final1[5] = 0x00;
                        }
                        // All six bytes go out in one write starting at BinEnableAddress, covering
                        // the enable, store and time-store words.
                        WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                            RegisterMemBank, BinEnableAddress, 6, final1);

                        iBin = ((ConfigurationBins)HistoConf.Items[3]).Bin;

                        // Updates HistoConf for every configured bin, so both lists must have at
                        // least Bin.Length entries.
                        for (l = 0; l < iBin.Length; l++)
                        {
                            iBin[l].Enabled = tempBinEnableParam.BinEnable[l];
                            iBin[l].EnabledSpecified = tempBinEnableParam.BinEnable[l];
                            iBin[l].StoreSample = tempBinEnableParam.BinEnableStore[l];
                            iBin[l].StoreSampleSpecified = tempBinEnableParam.BinEnableStore[l];
                        }
                        ((ConfigurationGeneralConf)HistoConf.Items[0]).StoreSampleTime = tempBinEnableParam.timeStampStore;

                        break;
                    case HistoParam.ALL_HL_THRS_SI:

                        tempBinHlSi = (Bin_Hi_Thrs_Si)value;
                        iBin = ((ConfigurationBins)HistoConf.Items[3]).Bin;

                        // Builds a 96-byte image: bytes 0 to 31 are fixed-point high limits, 32 to
                        // 63 sample intervals and 64 to 95 thresholds, two big-endian bytes per
                        // bin. Missing bins get 0 for limit and interval and 0xFFFF for threshold.
                        // A zero limit after a positive last limit stops CountBins there.
                        converted_hl_thr_si = new byte[96];
                        converted_arr = new byte[2];

                        for (t = 0; t < tempBinHlSi.highLimit.Count; t++)
                        {
                            // Example: 25.0 → FloatToFixP 800 → {0x03, 0x20} at bytes 2t and 2t +
                            // 1.
                            converted_arr = ReverseBytes(FloatToFixP(tempBinHlSi.highLimit[t]));
                            converted_hl_thr_si[t * 2] = converted_arr[0];
                            converted_hl_thr_si[t * 2 + 1] = converted_arr[1];

                        }

                        for (i = tempBinHlSi.highLimit.Count; i < 16; i++)
                        {
                            converted_hl_thr_si[i * 2] = 0x00;
                            converted_hl_thr_si[i * 2 + 1] = 0x00;
                        }

                        for (t = 0; t < tempBinHlSi.sampleInterval.Count; t++)
                        {
                            converted_arr = ReverseBytes(tempBinHlSi.sampleInterval[t]);
                            converted_hl_thr_si[32 + (t * 2)] = converted_arr[0];
                            converted_hl_thr_si[32 + (t * 2 + 1)] = converted_arr[1];
                        }
                        for (i = tempBinHlSi.sampleInterval.Count; i < 16; i++)
                        {
                            converted_hl_thr_si[32 + i * 2] = 0x00;
                            converted_hl_thr_si[32 + (i * 2 + 1)] = 0x00;
                        }

                        for (t = 0; t < tempBinHlSi.Threshold.Count; t++)
                        {
                            converted_arr = ReverseBytes(tempBinHlSi.Threshold[t]);
                            converted_hl_thr_si[64 + (t * 2)] = converted_arr[0];
                            converted_hl_thr_si[64 + (t * 2 + 1)] = converted_arr[1];
                        }
                        for (i = tempBinHlSi.Threshold.Count; i < 16; i++)
                        {
                            converted_hl_thr_si[64 + i * 2] = 0xFF;
                            converted_hl_thr_si[64 + (i * 2 + 1)] = 0xFF;
                        }

                        // Three 32-byte writes at the three table starts. The first passes the
                        // whole image with a length of 32; the other two pass 32-byte copies of
                        // the interval and threshold parts. If a later write fails, the earlier
                        // tables stay written.
                        WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                            RegisterMemBank, BinHighLimitStartAddress, 32, converted_hl_thr_si);
                        transferConverted = new byte[32];
                        Array.Copy(converted_hl_thr_si, 32, transferConverted, 0, 32);

                        WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                            RegisterMemBank, (short)(BinHighLimitStartAddress + 32), 32, transferConverted);
                        Array.Copy(converted_hl_thr_si, 64, transferConverted, 0, 32);
                        WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                            RegisterMemBank, (short)(BinHighLimitStartAddress + 64), 32, transferConverted);

                        // Requires each list to hold at least Bin.Length entries.
                        for (j = 0; j < iBin.Length; j++)
                        {
                            iBin[j].HighLimit = tempBinHlSi.highLimit[j].ToString();
                            iBin[j].SamplingInterval = tempBinHlSi.sampleInterval[j].ToString();
                            iBin[j].Threshold = tempBinHlSi.Threshold[j].ToString();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("", ex);
            }
        }

        /// <summary>
        /// Reads what SetGeneralHisto writes, returns it boxed and records it in HistoConf. Floats
        /// are rounded to one decimal before being returned, so a Q10 stored as 2.04 comes back as
        /// 2.0. The bin cases need HistoConf's Bin array, which getConfigurationFromTag creates
        /// before calling them.
        /// </summary>
        private object GetGeneralHisto(HistoParam ghparam)
        {
            Object result = null;
            if (ghparam != HistoParam.ALL_ARRHENIUS
                && ghparam != HistoParam.ARRHENIUS_Q10
                && ghparam != HistoParam.ARRHENIUS_REFTIME
                && ghparam != HistoParam.MEANKINETICS_EN_ACTV
                && ghparam != HistoParam.ARRHENIUS_THRESHOLD
                && ghparam != HistoParam.MEANKINETICS_THRESHOLD
                && ghparam != HistoParam.ALL_MKT
                && ghparam != HistoParam.ALL_BIN_ENA
                && ghparam != HistoParam.ALL_HL_THRS_SI)
                throw new Exception("Parameter not correct");

            byte[] read_data;
            byte[] dummy;
            ARRHENIUS_Param tempArrheniusParam;
            MKT_Param tempMKTParam;
            ConfigurationBinsBin[] iBin;
            Bin_Ena_Bits tempBinParam;
            int i;
            BitFunction bf;
            int b, c;
            Bin_Hi_Thrs_Si tempBinThrsHl;
            int j;
            float aux;
            int k;
            ushort thr;
            int l;
            ushort si;
            try
            {
                switch (ghparam)
                {
                    case HistoParam.ARRHENIUS_Q10:

                        read_data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, Shelf_Q10_TempLowAddress, 4);
                        dummy = new byte[4];
                        dummy[0] = read_data[1];
                        dummy[1] = read_data[0];
                        dummy[2] = read_data[3];
                        dummy[3] = read_data[2];
                        result = (float)Math.Round(BitConverter.ToSingle(dummy, 0), 1);
                        ((ConfigurationArrhenius)HistoConf.Items[1]).ShelfQ10 = ((float)result).ToString();
                        break;
                    case HistoParam.ARRHENIUS_REFTIME:


                        read_data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, ShelfRefTimeAddress, 2);
                        // Returned as a boxed short, while ALL_ARRHENIUS returns refTime as
                        // ushort, so each caller must unbox to the matching type.
                        result = (short)(read_data[0] << 8 | read_data[1]);//LSB/MSB

                        ((ConfigurationArrhenius)HistoConf.Items[1]).ShelfRefTime = ((short)result).ToString();
                        break;
                    case HistoParam.ARRHENIUS_THRESHOLD:


                        read_data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, ShelfLifeThresholdAddress, 2);
                        result = (short)(read_data[0] << 8 | read_data[1]);

                        ((ConfigurationArrhenius)HistoConf.Items[1]).ShelfThreshold = ((short)result).ToString();
                        break;

                    case HistoParam.MEANKINETICS_EN_ACTV:
                        read_data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, MKTActiveEnergyLowAddress, 4);
                        dummy = new byte[4];
                        dummy[0] = read_data[1];
                        dummy[1] = read_data[0];
                        dummy[2] = read_data[3];
                        dummy[3] = read_data[2];
                        result = (float)Math.Round(BitConverter.ToSingle(dummy, 0), 1);
                        ((ConfigurationMeanKinetics)HistoConf.Items[2]).EnergyActivation = ((float)result).ToString();
                        break;
                    case HistoParam.MEANKINETICS_THRESHOLD:

                        read_data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, MKTThresholdAddress, 2);

                        // The fixed-point threshold is decoded by FixPToFloat and rounded to one
                        // decimal; it is returned as a boxed float.
                        result = (float)Math.Round(FixPToFloat((ushort)(read_data[0] << 8 | read_data[1])), 1);
                        ((ConfigurationMeanKinetics)HistoConf.Items[2]).MKTThreshold = ((float)result).ToString();
                        break;
                    case HistoParam.ALL_ARRHENIUS:
                        tempArrheniusParam = new ARRHENIUS_Param();
                        read_data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, Shelf_Q10_TempLowAddress, 8);

                        dummy = new byte[4];
                        dummy[0] = read_data[1];
                        dummy[1] = read_data[0];
                        dummy[2] = read_data[3];
                        dummy[3] = read_data[2];
                        // Decodes the block written by ALL_ARRHENIUS: Q10 from bytes 0 to 3 after
                        // swapping within each word, refTime from bytes 4 and 5, and threshold
                        // from bytes 6 and 7, both big-endian.
                        tempArrheniusParam.Q10 = (float)Math.Round(BitConverter.ToSingle(dummy, 0), 1);
                        tempArrheniusParam.refTime = (ushort)(read_data[4] << 8 | read_data[5]);//LSB/MSB
                        tempArrheniusParam.threshold = (ushort)(read_data[6] << 8 | read_data[7]);;

                        result = tempArrheniusParam;

                        ((ConfigurationArrhenius)HistoConf.Items[1]).ShelfQ10 = tempArrheniusParam.Q10.ToString();
                        ((ConfigurationArrhenius)HistoConf.Items[1]).ShelfRefTime = (tempArrheniusParam.refTime).ToString();
                        ((ConfigurationArrhenius)HistoConf.Items[1]).ShelfThreshold = tempArrheniusParam.threshold.ToString(); ;
                        break;
                    case HistoParam.ALL_MKT:
                        tempMKTParam = new MKT_Param();
                        read_data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, MKTActiveEnergyLowAddress, 6);
                        dummy = new byte[4];
                        dummy[0] = read_data[1];
                        dummy[1] = read_data[0];
                        dummy[2] = read_data[3];
                        dummy[3] = read_data[2];
                        // EnActv uses the same word swap as Q10. The threshold in bytes 4 and 5 is
                        // fixed point, and both values are rounded to one decimal.
                        tempMKTParam.EnActv = (float)Math.Round(BitConverter.ToSingle(dummy, 0), 1);
                        tempMKTParam.thresTemp = (float)Math.Round(FixPToFloat((ushort)(read_data[4] << 8 | read_data[5])), 1);
                        result = tempMKTParam;
                        ((ConfigurationMeanKinetics)HistoConf.Items[2]).EnergyActivation = tempMKTParam.EnActv.ToString();
                        ((ConfigurationMeanKinetics)HistoConf.Items[2]).MKTThreshold = tempMKTParam.thresTemp.ToString();
                        break;
                    case HistoParam.ALL_BIN_ENA:

                        iBin = ((ConfigurationBins)HistoConf.Items[3]).Bin;

                        tempBinParam = new Bin_Ena_Bits();
                        tempBinParam.BinEnable = new List<bool>();
                        tempBinParam.BinEnableStore = new List<bool>();

                        read_data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, BinEnableAddress, 6);


                        bf = new BitFunction();
                        i = 0;
                        // Always yields 16 flags per list, whatever the bin count. Byte [1] gives
                        // bins 0 to 7 and byte [0] bins 8 to 15; only the first Bin.Length entries
                        // are copied into HistoConf.
                        for (b = 0; b < 16; b++)
                        {
                            if (b < 8) i = bf.GetBitFlag(read_data[1], b);
                            else i = bf.GetBitFlag(read_data[0], b - 8);
                            tempBinParam.BinEnable.Add(i == 1);
                        }
                        for (c = 0; c < 16; c++)
                        {
                            if (c < 8) i = bf.GetBitFlag(read_data[3], c);
                            else i = bf.GetBitFlag(read_data[2], c - 8);
                            tempBinParam.BinEnableStore.Add(i == 1);
                        }
                        // Any non-zero time-store word counts as timestamps enabled.
                        if (read_data[4] == 0x00 && read_data[5] == 0x00)
                        {
                            tempBinParam.timeStampStore = false;
                            ((ConfigurationGeneralConf)HistoConf.Items[0]).StoreSampleTime = false;
                            ((ConfigurationGeneralConf)HistoConf.Items[0]).StoreSampleTimeSpecified = false;
                        }
                        else
                        {
                            tempBinParam.timeStampStore = true;
                            ((ConfigurationGeneralConf)HistoConf.Items[0]).StoreSampleTime = true;
                            ((ConfigurationGeneralConf)HistoConf.Items[0]).StoreSampleTimeSpecified = true;
                        }


                        for (int e = 0; e < iBin.Length; e++)
                        {
                            iBin[e].Enabled = tempBinParam.BinEnable[e];
                            iBin[e].EnabledSpecified = tempBinParam.BinEnable[e];
                            iBin[e].StoreSample = tempBinParam.BinEnableStore[e];
                            iBin[e].StoreSampleSpecified = tempBinParam.BinEnableStore[e];
                        }
                        result = tempBinParam;
                        break;
                    case HistoParam.ALL_HL_THRS_SI:
                        iBin = ((ConfigurationBins)HistoConf.Items[3]).Bin;

                        tempBinThrsHl = new Bin_Hi_Thrs_Si();
                        read_data = new byte[96];
                        // Reads 64 bytes, then 32, into one 96-byte buffer with the layout
                        // ALL_HL_THRS_SI writes. Only the first Bin.Length entries of each table
                        // are decoded, so the lists are as long as HistoConf's bin array.
                        ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, BinHighLimitStartAddress, 64).CopyTo(read_data,0);
                        ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, (short)(BinHighLimitStartAddress + 64), 32).CopyTo(read_data,64);
                        

                        tempBinThrsHl.highLimit = new List<float>();
                        tempBinThrsHl.sampleInterval = new List<ushort>();
                        tempBinThrsHl.Threshold = new List<ushort>();
                        for (j = 0; j < iBin.Length; j++)
                        {
                            // Example: bytes {0x03, 0x20} = 800 → 25.0 degrees.
                            aux = FixPToFloat((ushort)(read_data[j * 2] << 8 | read_data[j * 2 + 1]));  //LSB/MSB
                            tempBinThrsHl.highLimit.Add(aux);
                            iBin[j].HighLimit = aux.ToString();
                        }

                        for (k = 0; k < iBin.Length; k++)
                        {
                            si = (ushort)(read_data[32 + (k * 2)] << 8 | read_data[32 + (k * 2 + 1)]);  //LSB/MSB
                            tempBinThrsHl.sampleInterval.Add(si);
                            iBin[k].SamplingInterval = si.ToString();
                        }

                        for (l = 0; l < iBin.Length; l++)
                        {
                            thr = (ushort)(read_data[64 + (l * 2)] << 8 | read_data[64 + (l * 2 + 1)]);  //LSB/MSB
                            tempBinThrsHl.Threshold.Add(thr);
                            iBin[l].Threshold = thr.ToString();
                        }

                        result = tempBinThrsHl;
                        break;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("", ex);
            }
            return result;
        }
    #endregion

        #region BIN GET AND SET FUNCTIONS
        /// <summary>
        /// Writes one per-bin word at the table start + 2 × binIndex, or one bit of the enable or
        /// store mask, and mirrors it into HistoConf's Bin array. Values arrive as strings for
        /// UPPERLIMIT, THRESHOLD and SAMPLE_INTERVAL and as bool for HISTO_ENABLE and SAMPLESTORE.
        /// Every write is refused while logging.
        /// </summary>
        private void SetHistoParam(HistoParam hparam, Int16 binIndex, Object value)
        {
            if (hparam == HistoParam.ARRHENIUS_Q10
                || hparam == HistoParam.ARRHENIUS_REFTIME
                || hparam == HistoParam.ARRHENIUS_THRESHOLD
                || hparam == HistoParam.MEANKINETICS_EN_ACTV
                || hparam == HistoParam.MEANKINETICS_THRESHOLD
                )
                throw new Exception("Parameter not correct");
            try
            {
                float tempfloat;
                ConfigurationBinsBin[] iBin;
                ushort tempushort;
                ushort tempushort1;
                byte[] converted;
                ushort newBinEnable;
                ushort bitMask;

                switch (hparam)
                {
                    case HistoParam.UPPERLIMIT:


                        tempfloat = float.Parse((string)value);
                        iBin = ((ConfigurationBins)HistoConf.Items[3]).Bin;

                        if (binIndex < 0 || binIndex > iBin.Length)
                            throw new Exception("Incorrect Parameter:index out of range");
                        // Accepts values above −20 and up to 70. The index and range checks come
                        // before IsLogging, so bad input throws before any tag access.
                        if (tempfloat > 70 || tempfloat <= -20)
                            throw new Exception("Incorrect Parameter:Temperature out of range");
                        if (binIndex < iBin.Length)
                        {
                            if (IsLogging() == false)
                            {
                                // Example: 12.5 → 400 = 0x0190. GetBytes gives {0x90, 0x01}, and
                                // ReverseBytes turns it into {0x01, 0x90}, written at
                                // BinHighLimitStartAddress + 2 × binIndex.
                                tempushort = FloatToFixP(tempfloat);
                                WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                                    RegisterMemBank, (short)(BinHighLimitStartAddress + (binIndex * 2)), 2, ReverseBytes(BitConverter.GetBytes(tempushort)));
                            }
                            else throw new Exception("Cannot modify during logging");
                        }
                        else
                        {
                            if (tempfloat != 70)
                                throw new Exception("Invalid Parameter");
                            if (IsLogging() == false)
                            {
                                tempushort1 = FloatToFixP(tempfloat);
                                WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                                    RegisterMemBank, (short)(BinHighLimitStartAddress + (binIndex * 2)), 2, ReverseBytes(BitConverter.GetBytes(tempushort1)));
                            }
                            else throw new Exception("Cannot modify during logging");
                        }
                       
                        ((ConfigurationBins)HistoConf.Items[3]).Bin[binIndex].HighLimit = tempfloat.ToString();
                        break;
                    case HistoParam.THRESHOLD:


                        // ushort.Parse rejects negatives and values above 65535; the threshold
                        // word is written big-endian.
                        tempushort = ushort.Parse((string)value);
                        iBin = ((ConfigurationBins)HistoConf.Items[3]).Bin;
                        if (binIndex < 0 || binIndex > iBin.Length)
                            throw new Exception("Incorrect Parameter:index out of range");
                        if (IsLogging() == false)
                            WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                                RegisterMemBank, (short)(BinThresholdStartAddress + (binIndex * 2)), 2, ReverseBytes(BitConverter.GetBytes(tempushort)));
                        else throw new Exception("Cannot modify during logging");
                        iBin[binIndex].Threshold = tempushort.ToString();
                        break;
                    case HistoParam.SAMPLE_INTERVAL:

                        // Written big-endian at BinSampletimeStartAddress + 2 × binIndex, the same
                        // words getSamplingInterval reads.
                        tempushort = ushort.Parse((string)value);

                        if (IsLogging() == false)
                            WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                                RegisterMemBank, (short)(BinSampletimeStartAddress + (binIndex * 2)), 2, ReverseBytes(BitConverter.GetBytes(tempushort)));
                        else throw new Exception("Cannot modify during logging");
                        iBin = ((ConfigurationBins)HistoConf.Items[3]).Bin;
                        iBin[binIndex].SamplingInterval = tempushort.ToString();
                        break;
                    case HistoParam.HISTO_ENABLE:
                        converted = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, BinEnableAddress, 2);
                        newBinEnable = (ushort)(converted[0] << 8 | converted[1]);//LSB/MSB
                        // Bin n is bit n of the big-endian word, so binIndex 3 gives mask 8.
                        // Math.Pow returns a double, which the cast turns into the exact power of
                        // two for indexes 0 to 15.
                        bitMask = (ushort)Math.Pow(2, binIndex); //comparison masks for bins
                        iBin = ((ConfigurationBins)HistoConf.Items[3]).Bin;
                        if (binIndex < 0 || binIndex > iBin.Length)
                            throw new Exception("Incorrect Parameter:index out of range");
                        // The two tests make this a clear or a set that runs only when the bit
                        // differs. After a clear, the second test sees the bit off but value is
                        // false, so at most one write happens.
                        if (((newBinEnable & bitMask) == bitMask) && (bool)value == false)
                        {
                            newBinEnable = (ushort)(newBinEnable - bitMask);
                            if (IsLogging() == false)
                                WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                                   RegisterMemBank, BinEnableAddress, 2, ReverseBytes(newBinEnable));
                            else throw new Exception("Cannot modify during logging");
                            iBin[binIndex].Enabled = false;
                        }
                        if (((newBinEnable & bitMask) != bitMask) && (bool)value == true)
                        {
                            newBinEnable = (ushort)(newBinEnable + bitMask);
                            if (IsLogging() == false)
                            WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                                RegisterMemBank, BinEnableAddress, 2, ReverseBytes(newBinEnable));
                            else throw new Exception("Cannot modify during logging");
                            iBin[binIndex].Enabled = true;
                        }
                        break;
                    case HistoParam.SAMPLESTORE:
                        converted = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, BinEnableSampleStoreAddress, 2);
                        newBinEnable = (ushort)(converted[0] << 8 | converted[1]);//LSB/MSB
                        iBin = ((ConfigurationBins)HistoConf.Items[3]).Bin;
                        // Same bit rule as HISTO_ENABLE, applied to the store-sample word instead
                        // of the enable word.
                        bitMask = (ushort)Math.Pow(2, binIndex); //comparison masks for bins

                        if (binIndex < 0 || binIndex > iBin.Length)
                            throw new Exception("Incorrect Parameter:index out of range");
                        // A clear or a set that writes only when the bit differs from the
                        // requested value; at most one write happens.
                        if (((newBinEnable & bitMask) == bitMask) && (bool)value == false)
                        {
                            newBinEnable = (ushort)(newBinEnable - bitMask);
                            if (IsLogging() == false)
                                WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                                    RegisterMemBank, BinEnableSampleStoreAddress, 2, ReverseBytes(newBinEnable));
                            else throw new Exception("Cannot modify during logging");
                            iBin[binIndex].StoreSample = false;
                        }
                        if (((newBinEnable & bitMask) != bitMask) && (bool)value == true)
                        {
                            newBinEnable = (ushort)(newBinEnable + bitMask);
                            if (IsLogging() == false)
                                WriteWithRetry(TagInfo.GetSource(), TagInfo,
                                                    RegisterMemBank, BinEnableSampleStoreAddress, 2, ReverseBytes(newBinEnable));
                            else throw new Exception("Cannot modify during logging");
                            iBin[binIndex].StoreSample = true;
                        }
                        break;

                }

            }
            catch (Exception ex)
            {
                throw new Exception("", ex);
            }
        }



        /// <summary>
        /// Reads a bin parameter from the tag and updates the cached configuration.
        /// </summary>
        /// <param name="hparam"></param>
        /// <param name="binIndex"></param>
        /// <returns></returns>
        private object GetHistoParam(HistoParam hparam, Int16 binIndex)
        {
            // Returns the value boxed: UPPERLIMIT gives the raw fixed-point ushort, THRESHOLD and
            // BIN_COUNTER a ushort, and SAMPLESTORE, HISTO_ENABLE and BIN_ALARM a bool.
            // SAMPLE_INTERVAL only updates HistoConf and returns null.
            Object result = null;
            if (hparam == HistoParam.ARRHENIUS_Q10
                || hparam == HistoParam.ARRHENIUS_REFTIME
                || hparam == HistoParam.ARRHENIUS_THRESHOLD
                || hparam == HistoParam.MEANKINETICS_EN_ACTV
                || hparam == HistoParam.MEANKINETICS_THRESHOLD)
                throw new Exception("Parameter not correct");
            ConfigurationBinsBin[] iBin = null;


            byte[] read_data;
            ushort aux;
            float aux1;
            ushort tempushort;
            try
            {
                switch (hparam)
                {
                    #region  BIN
                    case HistoParam.UPPERLIMIT:
                        iBin = ((ConfigurationBins)HistoConf.Items[3]).Bin;    //ritorna lista di tutti i bin
                        if (binIndex < 0 || binIndex > iBin.Length)
                            throw new Exception("Incorrect Parameter:index out of range");
                        read_data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, (short)(BinHighLimitStartAddress + (binIndex * 2)), 2);
                        aux = (ushort)(read_data[0] << 8 | read_data[1]);//LSB/MSB
                        // HistoConf gets the value rounded to one decimal through decimal, for
                        // example 809 → 25.28125 → "25.3", while the caller gets the unconverted
                        // 809.
                        aux1 = FixPToFloat(aux);
                        aux1 = (float)Math.Round((decimal)aux1, 1);
                        iBin[binIndex].HighLimit = aux1.ToString();
                        result = aux;
                        break;
                    case HistoParam.THRESHOLD:
                        iBin = ((ConfigurationBins)HistoConf.Items[3]).Bin;
                        if (binIndex < 0 || binIndex > iBin.Length)
                            throw new Exception("Incorrect Parameter:index out of range");
                        read_data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, (short)(BinThresholdStartAddress + (binIndex * 2)), 2);
                        aux = (ushort)(read_data[0] << 8 | read_data[1]);//LSB/MSB
                        result = aux;
                        iBin[binIndex].Threshold = aux.ToString();
                        break;
                    case HistoParam.SAMPLESTORE:
                        iBin = ((ConfigurationBins)HistoConf.Items[3]).Bin;
                        if (binIndex < 0 || binIndex > iBin.Length)
                            throw new Exception("Incorrect Parameter:index out of range");
                        read_data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, BinEnableSampleStoreAddress, 2);
                        aux = (ushort)(read_data[0] << 8 | read_data[1]);//LSB/MSB
                        // Bin n is bit n of the store word; binIndex 0 gives mask 1.
                        tempushort = (ushort)Math.Pow(2, binIndex);
                        result = ((aux & tempushort) == tempushort);
                        iBin[binIndex].StoreSample = (bool)result;
                        break;
                    case HistoParam.SAMPLE_INTERVAL:
                        iBin = ((ConfigurationBins)HistoConf.Items[3]).Bin;
                        if (binIndex < 0 || binIndex > iBin.Length)
                            throw new Exception("Incorrect Parameter:index out of range");
                        read_data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, (short)(BinSampletimeStartAddress + (binIndex * 2)), 2);
                        aux = (ushort)(read_data[0] << 8 | read_data[1]);//LSB/MSB
                        iBin[binIndex].SamplingInterval = aux.ToString();
                        break;
                    case HistoParam.HISTO_ENABLE:
                        read_data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, BinEnableAddress, 2);
                        aux = (ushort)(read_data[0] << 8 | read_data[1]);//LSB/MSB
                        tempushort = (ushort)Math.Pow(2, binIndex);
                        result = ((aux & tempushort) == tempushort);
                        ((ConfigurationBins)HistoConf.Items[3]).Bin[binIndex].Enabled = (bool)result;
                        break;
                    #endregion
                    #region  BIN_STATUS
                    case HistoParam.BIN_ALARM:
                        read_data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, BinEnableAddress, 2);
                        aux = (ushort)(read_data[0] << 8 | read_data[1]);//LSB/MSB
                        tempushort = (ushort)Math.Pow(2, binIndex);
                        result = ((aux & tempushort) == tempushort);
                        // StatusConf keeps 16 alarm slots, so binIndex must be between 0 and 15
                        // here.
                        StatusConf.setBinAlarm(binIndex, (bool)result);
                        break;
                    case HistoParam.BIN_COUNTER:

                        // Counter n is the big-endian word at BinCounterStartAddress + 2n.
                        read_data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                           RegisterMemBank, (short)(BinCounterStartAddress + (binIndex * 2)), 2);
                        aux = (ushort)(read_data[0] << 8 | read_data[1]);//LSB/MSB
                        result = aux;
                        StatusConf.setBinCounter(binIndex, (ushort)result);
                        break;
                        #endregion
                }
            }
            catch (Exception ex)
            {
                throw new Exception("", ex);
            }
            return result;
        }

        #endregion

        /************ DATA RETREIVING FUNCTIONS ***************/

        /// <summary>
        /// Function that counts the bins of tag pointed
        /// </summary>
        /// <returns>number of bins implemented on the tag</returns>
        public int CountBins()
        {
            // Infers the bin count from the high-limit table with one 32-byte read. It counts
            // leading entries that rise strictly from above −20 and stops at the first one above
            // 70 or not above the one before. If the first two limits are equal the result is 0.
            // Example: limits 2.0, 8.0, 30.0, 0.0 → 3.
            int k = 0;
            byte[] hl_temp = null;
            float temp = 0f;
            ushort aux = 0;
            float precedente = 0f;
            float maxprecedente = 0f;
            float minprecedente = -20f;
            try
            {
                hl_temp = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                      RegisterMemBank, BinHighLimitStartAddress, 32);

            }
            catch (Exception e)
            {
                throw new Exception("", e);
            }
            precedente = FixPToFloat((ushort)(hl_temp[0] << 8 | hl_temp[1]));  //LSB/MSB
            maxprecedente = FixPToFloat((ushort)(hl_temp[2] << 8 | hl_temp[3]));  //LSB/MSB
            if (precedente == maxprecedente) return 0;

            while (k < 16)
            {
                aux = (ushort)(hl_temp[k * 2] << 8 | hl_temp[k * 2 + 1]);//LSB/MSB
                temp = FixPToFloat(aux);
                // A limit above 70 ends the list; a limit of exactly 70 is still counted.
                if (temp > 70)
                    return k;
                else if (temp > minprecedente)
                {
                    minprecedente = temp;
                    k++;
                }
                else return k;
            }
            // Reached only when all 16 entries keep rising, which gives 16.
            return k;
        }



        /// <summary>
        /// Function for getting samping interval of the  bins of the SSTS tag
        /// 
        /// </summary>
        /// <returns> Intervals in minutes</returns>
        public ushort[] getSamplingInterval()
        {
            // One two-byte read per bin after CountBins, so n bins cost n + 1 tag reads; the
            // overload that takes nbins skips CountBins.
            try
            {

                List<ushort> si_temp = new List<ushort>();
                int nbins = CountBins();

                for (int i = 0; i < nbins; i++)
                {
                    byte[] si_temp1 = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                  RegisterMemBank, (short)(BinSampletimeStartAddress + (i * 2)), 2);
                    si_temp.Add((ushort)(si_temp1[0] << 8 | si_temp1[1]));//LSB/MSB
                }
                return si_temp.ToArray();

            }
            catch (Exception e)
            {
                throw new Exception("", e);
            }
        }

        /// <summary>
        /// The caller supplies the count, and indexes past 15 reach into the threshold table that
        /// follows.
        /// </summary>
        public ushort[] getSamplingInterval(int nbins)
        {
            try
            {
                List<ushort> si_temp = new List<ushort>();

                for (int i = 0; i < nbins; i++)
                {
                    byte[] si_temp1 = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                  RegisterMemBank, (short)(BinSampletimeStartAddress + (i * 2)), 2);
                    si_temp.Add((ushort)(si_temp1[0] << 8 | si_temp1[1]));//LSB/MSB
                }
                return si_temp.ToArray();
            }
            catch (Exception e)
            {
                throw new Exception("", e);
            }
        }


        /// <summary>
        /// Same per-bin pattern as getSamplingInterval, reading words from the threshold table.
        /// </summary>
        public ushort[] getThresholds()
        {
            try
            {
                List<ushort> t_temp = new List<ushort>();
                int nbins = CountBins();
                for (int i = 0; i < nbins; i++)
                {
                    byte[] t_temp1 = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                  RegisterMemBank, (short)(BinThresholdStartAddress + (i * 2)), 2);
                    t_temp.Add((ushort)(t_temp1[0] << 8 | t_temp1[1]));//LSB/MSB
                }
                return t_temp.ToArray();
                
            }
            catch (Exception e)
            {
                throw new Exception("", e);
            }
        }

        public ushort[] getThresholds(int nbins)
        {
            try
            {
                List<ushort> t_temp = new List<ushort>();
                for (int i = 0; i < nbins; i++)
                {
                    byte[] t_temp1 = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                  RegisterMemBank, (short)(BinThresholdStartAddress + (i * 2)), 2);
                    t_temp.Add((ushort)(t_temp1[0] << 8 | t_temp1[1]));//LSB/MSB
                }
                return t_temp.ToArray();
            }
            catch (Exception e)
            {
                throw new Exception("", e);
            }
        }

        /// <summary>
        /// Returns full-precision FixPToFloat values, unlike GetHistoParam(UPPERLIMIT), which
        /// rounds what it stores in HistoConf.
        /// </summary>
        public float[] getHighLimits()
        {
            try
            {
                int nbins = CountBins();
                List<float> hl_temp = new List<float>();

                for (int i = 0; i < nbins; i++)
                {
                    byte[] intermdata = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                  RegisterMemBank, (short)(BinHighLimitStartAddress + (i * 2)), 2);
                    ushort interdata = (ushort)(intermdata[0] << 8 | intermdata[1]);
                    hl_temp.Add(FixPToFloat(interdata));
                }
                return hl_temp.ToArray();
            }
            catch (Exception e)
            {
                throw new Exception("", e);
            }
        }

        public float[] getHighLimits(int nbins)
        {
            try
            {
                List<float> hl_temp = new List<float>();
                for (int i = 0; i < nbins; i++)
                {
                    byte[] intermdata = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                  RegisterMemBank, (short)(BinHighLimitStartAddress + (i * 2)), 2);
                    ushort interdata = (ushort)(intermdata[0] << 8 | intermdata[1]);
                    hl_temp.Add(FixPToFloat(interdata));
                }

                return hl_temp.ToArray();
            }
            catch (Exception e)
            {
                throw new Exception("", e);
            }
        }


        /// <summary>
        /// Any non-zero time-store word means true. Byte order cannot change whether a word is
        /// zero, so BitConverter's host order does not affect the result.
        /// </summary>
        public bool isDataStampStored()
        {
            try
            {
                byte[] converted = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                     RegisterMemBank, BinEnableTimeStoreAddress, 2);
                UInt16 tempshort = BitConverter.ToUInt16(converted, 0);
                if (tempshort != 0) return true;
                else return false;

            }
            catch (Exception e)
            {
                throw new Exception("", e);
            }
        }



        /// <summary>
        /// Reads the shipping date (low word first) and the control word. When bit 3 of byte [1],
        /// StartDelayEnable, is set, it also reads the sampling delay and adds it in seconds.
        /// Example: stored 1000 and delay 60 → epoch + 1060 s. With the delay disabled, the stored
        /// date is returned as it is.
        /// </summary>
        public DateTime getShippingDate()
        {
            try
            {
                DateTime iData = new DateTime();
                byte[] converted = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                     RegisterMemBank, ShippingDateLowAddress, 4);
                byte[] converted1 = null;
                byte[] converted2 = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                RegisterMemBank, ControlRegisterAddress, 2);
                ushort sampleDelay = 0;
                byte[] converted_interm = new byte[4];
                converted_interm[0] = converted[2];
                converted_interm[1] = converted[3];
                converted_interm[2] = converted[0];
                converted_interm[3] = converted[1];
                iData = ConvertFromUnixTimestamp(converted_interm);

                if (new BitFunction().GetBitFlag(converted2[1], 3) == 1)
                {
                    converted1 = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                     RegisterMemBank, SamplingDelayAddress, 2);
                    // Read as unsigned, as SetGeneralParam writes it.
                    sampleDelay = (ushort)(converted1[0] << 8 | converted1[1]);//LSB/MSB
                }
                iData = iData.AddSeconds(sampleDelay);
                return iData;
            }
            catch (Exception e)
            {
                throw new Exception("", e);
            }
        }

        /// <summary>
        /// Decodes the ETA field as a Unix time with the same {2,3,0,1} reorder;
        /// GetGeneralParam(ETA) returns the same four bytes as a uint instead.
        /// </summary>
        public DateTime getETA()
        {
            try
            {
                DateTime iEta = new DateTime();
                byte[] converted = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                     RegisterMemBank, ETALowAddress, 4);
                byte[] interm = new byte[4];
                interm[0] = converted[2];
                interm[1] = converted[3];
                interm[2] = converted[0];
                interm[3] = converted[1];
                iEta = ConvertFromUnixTimestamp(interm);
                return iEta;
            }
            catch (Exception e)
            {
                throw new Exception("", e);
            }
        }

        /// <summary>
        /// Same decoding as getETA. This class never writes StopDateLowAddress, it only reads it
        /// here.
        /// </summary>
        public DateTime getStopDate()
        {
            try
            {
                DateTime iStop = new DateTime();
                byte[] converted = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                     RegisterMemBank, StopDateLowAddress, 4);
                byte[] interm = new byte[4];
                interm[0] = converted[2];
                interm[1] = converted[3];
                interm[2] = converted[0];
                interm[3] = converted[1];
                iStop = ConvertFromUnixTimestamp(interm);
                return iStop;
            }
            catch (Exception e)
            {
                throw new Exception("", e);
            }
        }

        /// <summary>
        /// Reads back the field that SetDate writes, with the same reorder from low word first.
        /// </summary>
        public DateTime getInitDate()
        {
            try
            {
                DateTime iInit = new DateTime();
                byte[] converted = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                     RegisterMemBank, InitDateLowAddress, 4);
                byte[] interm = new byte[4];
                interm[0] = converted[2];
                interm[1] = converted[3];
                interm[2] = converted[0];
                interm[3] = converted[1];
                iInit = ConvertFromUnixTimestamp(interm);
                return iInit;
            }
            catch (Exception e)
            {
                throw new Exception("", e);
            }
        }

        /// <summary>
        /// Reads two bytes from the TID bank at 0x0010 and widens each to a ushort; on a
        /// little-endian host {b, 0} gives b. Example: {0x12, 0x03} → {18, 3}.
        /// </summary>
        public ushort[] getChipRevision()
        {
            try
            {
                byte[] HW_FW_Ver = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                    TID_MB, 0x0010, 2);   //chip revision versions
                return new ushort[] { BitConverter.ToUInt16(new byte[] { HW_FW_Ver[0], 0 }, 0), BitConverter.ToUInt16(new byte[] { HW_FW_Ver[1], 0 }, 0) };
            }
            catch (Exception e)
            {
                throw new Exception("", e);
            }
        }

        /// <summary>
        /// Reads the control word, tests bit 2 and updates StatusConf, so every setter that checks
        /// it pays one extra tag read. The word is built as Int16, but the tested bit is in the low
        /// byte, so the sign does not matter.
        /// </summary>
        public bool IsLogging()
        {
            try
            {
                byte[] converted = ReadWithRetry(TagInfo.GetSource(), TagInfo, RegisterMemBank, ControlRegisterAddress, 2);
                Int16 data = (Int16)(converted[0] << 8 | converted[1]);
                if ((data & ControlRegisterBitMask.StartLogging) == ControlRegisterBitMask.StartLogging)
                {
                    StatusConf.START_LOGGING = true;
                    return true;
                }
                else
                {
                    StatusConf.START_LOGGING = false;
                    return false;
                }
            }
            catch (Exception e)
            {
                throw new Exception("", e);
            }
        }

        /// <summary>
        /// Pushes a whole Configuration to the tag and makes it the new HistoConf, so later setters
        /// modify the caller's object. Items 0 to 3 must be the general, Arrhenius, mean-kinetics
        /// and bins sections. HistoConf is replaced before any parsing. Parse errors or a null Bin
        /// array then surface unwrapped, before anything is written.
        /// </summary>
        public void setConfigurationToTag(Configuration config)
        {
            ConfigurationBinsBin[] iBin = ((ConfigurationBins)config.Items[3]).Bin;
            ConfigurationGeneralConf iConf = (ConfigurationGeneralConf)config.Items[0];
            ConfigurationMeanKinetics iMKT = (ConfigurationMeanKinetics)config.Items[2];
            ConfigurationArrhenius iArr = (ConfigurationArrhenius)config.Items[1];

            HistoConf = config;
            Conf_Control conf_control_current;
            conf_control_current = new Conf_Control();

            conf_control_current.arrheniusEnable = iArr.EnableArrhenius;
            conf_control_current.delayStartEnable = iConf.StartDelayEnable;
            conf_control_current.startButtonEnable = iConf.EnableStartStopButton;
            conf_control_current.mktEnable = iMKT.EnableMKT;
            // An RFSensitivity other than "Low", "Mid" or "High" leaves RFSens at 0, and
            // CONF_CONTROL then keeps the tag's current RF bits.
            switch (iConf.RFSensitivity)
            {
                case "Low":
                    conf_control_current.RFSens = 1;
                    break;
                case "Mid":
                    conf_control_current.RFSens = 2;
                    break;
                case "High":
                    conf_control_current.RFSens = 3;
                    break;
            }

            MKT_Param mkt_current;
            mkt_current = new MKT_Param();

            mkt_current.EnActv = float.Parse(iMKT.EnergyActivation);
            mkt_current.thresTemp = float.Parse(iMKT.MKTThreshold);

            ARRHENIUS_Param arr_current;
            arr_current = new ARRHENIUS_Param();

            arr_current.Q10 = float.Parse(iArr.ShelfQ10);
            arr_current.refTime = ushort.Parse(iArr.ShelfRefTime);
            arr_current.threshold = ushort.Parse(iArr.ShelfThreshold);

            Bin_Ena_Bits htable_ena_curr;
            htable_ena_curr = new Bin_Ena_Bits();
            htable_ena_curr.BinEnable = new List<bool>();
            htable_ena_curr.BinEnableStore = new List<bool>();

            Bin_Hi_Thrs_Si htable_curr;
            htable_curr = new Bin_Hi_Thrs_Si();
            htable_curr.highLimit = new List<float>();
            htable_curr.sampleInterval = new List<ushort>();
            htable_curr.Threshold = new List<ushort>();

           
            htable_ena_curr.timeStampStore = iConf.StoreSampleTime;

            for (int i = 0; i < iBin.Length; i++)
            {

                htable_curr.highLimit.Add(float.Parse(iBin[i].HighLimit));
                htable_curr.sampleInterval.Add(ushort.Parse(iBin[i].SamplingInterval));
                htable_curr.Threshold.Add(ushort.Parse(iBin[i].Threshold));
                htable_ena_curr.BinEnable.Add(iBin[i].Enabled);
                htable_ena_curr.BinEnableStore.Add(iBin[i].StoreSample);
            }

            try
            {

                // Writes run in this order and none is undone if a later one fails. CONF_CONTROL
                // writes even while the tag is logging, whereas SAMPLING_DELAY and ETA then throw,
                // so the control word may already have changed when the refusal arrives.
                SetGeneralParam(GeneralParam.CONF_CONTROL, conf_control_current);
                SetGeneralParam(GeneralParam.SAMPLING_DELAY, iConf.StartDelay);
                SetGeneralParam(GeneralParam.ETA, iConf.ETA);

                SetGeneralHisto(HistoParam.ALL_ARRHENIUS, arr_current);
                SetGeneralHisto(HistoParam.ALL_MKT, mkt_current);
                SetGeneralHisto(HistoParam.ALL_BIN_ENA, htable_ena_curr);
                SetGeneralHisto(HistoParam.ALL_HL_THRS_SI, htable_curr);
            }
            catch (Exception e)
            {
                throw new Exception("", e);
            }
        }

        /// <summary>
        /// Builds a new Configuration from the tag: CountBins sets how many bins BinUtil.CreateBins
        /// adds, then each Get call fills HistoConf as a side effect and its return value is
        /// discarded. The object returned is the one kept as HistoConf, so later setters modify it
        /// too.
        /// </summary>
        public Configuration getConfigurationFromTag()
        {
            try
            {
                int nBins = CountBins();
                HistoConf = new Configuration();
                BinUtil.CreateBins(HistoConf,nBins);

                GetGeneralHisto(HistoParam.ALL_BIN_ENA);
                GetGeneralHisto(HistoParam.ALL_HL_THRS_SI);
                GetGeneralParam(GeneralParam.CONF_CONTROL);
                GetGeneralParam(GeneralParam.SAMPLING_DELAY);
                GetGeneralParam(GeneralParam.ETA);
                GetGeneralHisto(HistoParam.ALL_ARRHENIUS);
                GetGeneralHisto(HistoParam.ALL_MKT);

                return HistoConf;
            }
            catch (Exception e)
            {
                throw new Exception("", e);
            }
        }


        /// <summary>
        /// XmlSerializer writes at the stream's current position; the caller owns the stream and
        /// must rewind or close it.
        /// </summary>
        public void SerializeConf(Stream confFilename, Configuration conf)
        {
            try
            {
                XmlSerializer mySerializer = new XmlSerializer(typeof(Configuration));
                mySerializer.Serialize(confFilename, conf);

            }
            catch (Exception e)
            {
                throw new Exception("", e);
            }
        }

        /// <summary>
        /// The result must keep the four Items in the order setConfigurationToTag casts them to.
        /// </summary>
        public Configuration DeserializeConf(Stream confFileName)
        {
            try
            {
                XmlSerializer mySerializer = new XmlSerializer(typeof(Configuration));
                return (Configuration)mySerializer.Deserialize(confFileName);
            }
            catch (Exception e)
            {
                throw new Exception("", e);
            }
        }

        /// <summary>
        /// Returns true when any of the four bytes at InitDateLowAddress is non-zero, which is the
        /// case after SetDate with any time other than the epoch itself.
        /// </summary>
        public bool IsDateTimeSet()
        {
            try
            {
                byte[] read_data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                       RegisterMemBank, InitDateLowAddress, 4);

                if (read_data[0] == 0 && read_data[1] == 0 && read_data[2] == 0 && read_data[3] == 0)
                    return false;
                else
                    return true;
            }
            catch (Exception e)
            {
                throw new Exception("", e);
            }
        }

        /// <summary>
        /// Tests the same control bit 3 that getShippingDate checks, without updating HistoConf.
        /// </summary>
        public bool IsStartDelayEnable()
        {
            try
            {
                ushort tempShort = 0;
                bool flag = false;
                byte[] read_data;

                read_data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                       RegisterMemBank, ControlRegisterAddress, 2);
                tempShort = (ushort)(read_data[0] << 8 | read_data[1]);//LSB/MSB
                flag = ((tempShort & ControlRegisterBitMask.StartDelayEnable) == ControlRegisterBitMask.StartDelayEnable);
                return flag;
            }
            catch (Exception e)
            {
                throw new Exception("", e);
            }
        }

        /// <summary>
        /// The raw delay word, the number of seconds getShippingDate adds when the start delay is
        /// enabled.
        /// </summary>
        public ushort getSamplingDelay()
        {
            try
            {
                ushort tempShort = 0;
                byte[] read_data = ReadWithRetry(TagInfo.GetSource(), TagInfo,
                                                       RegisterMemBank, SamplingDelayAddress, 2);
                tempShort = (ushort)(read_data[0] << 8 | read_data[1]);//LSB/MSB
                return tempShort;
            }
            catch (Exception e)
            {
                throw new Exception("", e);
            }
        }

    }   
}
