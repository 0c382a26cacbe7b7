/*
 * Declares, inside the partial CAENRFIDReader class, the fixed numbers behind reader operations:
 * one-byte command codes, source configuration parameter ids, internal protocol ids and attribute
 * type ids. All four enums are protected internal, so only this assembly and derived classes see
 * them. Every member has an explicit value, so the order in which members are listed has no
 * meaning and they can be reordered freely.
 */
using System;

using com.renvolor.RFIDLibrary.Data;

namespace com.renvolor.RFIDLibrary
{
	public partial class CAENRFIDReader : IDisposable
	{
		#region Private Members

		private delegate void RaiseEventDelegate(CAENRFIDEventArgs e);

		/// <summary>
		/// Values span 0x12 to 0xb3 and fit in a byte. The list is not sorted (0x7c follows 0x7d,
		/// and 0x90 comes before 0x8f), so look for clashes by value before adding a code.
		/// </summary>
		protected internal enum Commands 
		{
			RAWREADID_COMMAND	= 0x12,
			NEWRAWREADID_COMMAND = 0x13,
			ADDREADTRIGGER_COMMAND = 0x3f,
			ADDNOTIFYTRIGGER_COMMAND = 0x40,
			REMOVEREADTRIGGER_COMMAND = 0x41,
			REMOVENOTIFYTRIGGER_COMMAND = 0x42,
			ALLOCATETRIGGER_COMMAND = 0x49,
			DEALLOCATETRIGGER_COMMAND = 0x4a,
			ALLOCATECHANNEL_COMMAND = 0x53,
			DEALLOCATECHANNEL_COMMAND = 0x54,
			ADDSOURCETOCHANNEL_COMMAND = 0x5d,
			REMOVESOURCEFROMCHANNEL_COMMAND = 0x5e,
			ADDREADPOINT_COMMAND = 0x5f,
			REMOVEREADPOINT_COMMAND = 0x60,
			SETPOWER_COMMAND = 0x64,
			READTAG_COMMAND = 0x6e,
			WRITETAG_COMMAND = 0x6f,
			LOCKTAG_COMMAND	= 0x70,
			SETMODULATION_COMMAND = 0x72,
			GETPOWER_COMMAND = 0x73,
			SETPROTOCOL_COMMAND = 0x74,
			CHECKREADPOINTSTATE = 0x76,	
			CHECKSOURCEINCHANNEL_COMMAND = 0x77,
			CHECKREADPOINTINSOURCE_COMMAND = 0x78,
			GETPROTOCOL_COMMAND = 0x79,
			SETNETWORK_COMMAND = 0x7a,
			DE_SBCTRL_COMMAND = 0x7b,
			GETEXBIT_COMMAND = 0x7d,
			GETFWRELEASE_COMMAND = 0x7c,
			PROGRAMID_COMMAND = 0x7e,
			KILLTAG_COMMAND = 0x7f,
			RFONOFF_COMMAND = 0x80,
			GETMODULATION_COMMAND = 0x81,
			BLOCKWRITETAG_COMMAND = 0x82,
			SETRS232_COMMAND = 0x83,
			SETDATETIME_COMMAND = 0x84,
			GROUPSELUNSEL_COMMAND = 0x85,
			GETIO_COMMAND = 0x86,
			SETIO_COMMAND = 0x87,
			SETIODIRECTION_COMMAND = 0x88,
			GETIODIRECTION_COMMAND = 0x89,
			SETSOURCECONFIG_COMMAND = 0x8a,
			GETSOURCECONFIG_COMMAND = 0x8b,
			GETTRIGGERS_COMMAND = 0x8c,
			GETCHANNELS_COMMAND = 0x8d,
			CHECKSOURCEINTRIGGER_COMMAND = 0x8e,
			CHECKCHANNELINTRIGGER_COMMAND = 0x90,
			CHECKTRIGGERINCHANNEL_COMMAND = 0x8f,
			SETEVENTMODE_COMMAND = 0x91,
			GETEVENTMODE_COMMAND = 0x92,
			FIRMWAREUPGRADE_COMMAND = 0x93,
			EPC119PROGRAMID_COMMAND = 0x94,
			G2PROGRAMID_COMMAND	= 0x95,
			G2READTAG_COMMAND = 0x96,
			G2WRITETAG_COMMAND = 0x97,
			G2LOCKTAG_COMMAND = 0x98,
			G2KILLTAG_COMMAND = 0x99,
			G2QUERYTAG_COMMAND = 0x9a,
			G2SETQ_COMMAND = 0x9b,
			G2GETQ_COMMAND = 0x9c,
			G2QUERYACK_COMMAND = 0x9d,
			GETREADERINFO_COMMAND = 0x9e,
			SETLBTMODE_COMMAND = 0x9f,
			GETLBTMODE_COMMAND = 0xa0,
			SETRFREGULATION_COMMAND = 0xa1,
			GETRFREGULATION_COMMAND = 0xa2,
			SETCHANNEL_COMMAND = 0xa3,
			GETCHANNEL_COMMAND = 0xa4,
			RESETSESSION_COMMAND = 0xa5,
			GETCHANNELDATA_COMMAND = 0xa7,
			G2CUSTOMCMD_COMMAND	= 0xa8,
			GETCHANNELSTATUS_COMMAND = 0xa9,
			/// <summary>
			/// SETREADEROPTIONS and SETADMINPWD both equal 0xaa, so they are one value: ToString on
			/// it may give either name, and a switch cannot have case labels for both.
			/// </summary>
			SETREADEROPTIONS = 0xaa,
			SETADMINPWD = 0xaa,
			GETBUFFEREDDATA_COMMAND = 0xb0,
			G2LOCKBLOCKPERMABLOCK_COMMAND = 0xb1,
			G2READBLOCKPERMALOCK_COMMAND = 0xb2,
			CMD_SAVE_SETTINGS_COMMAND = 0xb3
		}

		/// <summary>
		/// Parameter ids run from 0 to 7 and then jump to 13. A member added after
		/// CONFIG_TID_LENGTH without its own value would get 14.
		/// </summary>
		protected internal enum Config
		{	
			CONFIG_READCYCLE = 0,
			CONFIG_OBSERVEDTHRESHOLD = 1,
			CONFIG_LOSTTHRESHOLD = 2,
			CONFIG_G2_Q_VALUE = 3,
			CONFIG_G2_SESSION = 4,
			CONFIG_G2_TARGET = 5,
			CONFIG_G2_SELECTED = 6,
			CONFIG_ISO18006B_DESB = 7,
			CONFIG_TID_LENGTH = 13			
		}

		/// <summary>
		/// These ids do not follow CAENRFIDProtocol's order, so a cast between the two enums maps
		/// by number: CAENRFID_EPC119 (1) becomes PROTO_EPCC1G1 (1), and CAENRFID_MULTYPROTOCOL (5)
		/// becomes PROTO_EPC119 (5).
		/// </summary>
		protected internal enum Proto
		{	
			PROTO_ISO180006B = 0,
			PROTO_EPCC1G1 = 1,
			PROTO_ISO180006A = 2,	
			PROTO_EPCC1G2 = 3,
			PROTO_MULTI = 4,
			PROTO_EPC119 = 5
		}

		/* Command AVP attribute values */	
		protected internal enum AVPCommands
		{
			/// <summary>
			/// Ids are listed out of numeric order (16 before 15, 150 among the 70s and 80s, 251
			/// among the 30s), yet each value appears only once. A repeated value would make two
			/// names into one value.
			/// </summary>
			AVP_COMMAND             = 1,
			AVP_RESULT              = 2,
			AVP_TIMESTAMP           = 16,
			AVP_TAGIDLENGTH         = 15,
			AVP_EVENTTYPE           = 14,
			AVP_TAGID               = 17,
			AVP_TAGTYPE             = 18,			
			AVP_SETPOWER            = 150,
			AVP_TAG_VALUE           = 77,
			AVP_TAGADDRESS          = 78,
			AVP_LENGTH              = 80,
			AVP_MODULATION          = 81,
			AVP_GETPOWER			= 82,
			AVP_PROTOCOL_NAME		= 84,
			AVP_READPOINT_STATUS	= 86,	
			AVP_BOOLEAN				= 87,
			AVP_IPADDRESS			= 88,
			AVP_IPNETMASK			= 89,
			AVP_IPGATEWAY			= 90,
			AVP_DE_SBENA			= 91,
			AVP_GETFWRELEASE		= 92,
			AVP_EXBIT_STATUS		= 93,
			AVP_EPCPWD				= 94,
			AVP_RFONOFF				= 95,
			AVP_BAUDRATE			= 96,
			AVP_DATABIT				= 97,
			AVP_STOPBITS			= 98,
			AVP_PARITY				= 99,
			AVP_FLOWCONTROL			= 100,
			AVP_DATETIME			= 101,	
			AVP_SELUNSEL_OP			= 102,
			AVP_BYTEMASK			= 103,
			AVP_CONFIGPARAMETER		= 106,
			AVP_IOREGISTER			= 105,
			AVP_CONFIGVALUE			= 107,
			AVP_READPOINT_NAME		= 34,
			AVP_SOURCE_NAME			= 251,
			AVP_CHANNEL_NAME		= 30,
			AVP_CHANNEL_ADDRESS		= 31,		
			AVP_TRIGGER_NAME		= 32,
			AVP_TRIGGER_TYPE		= 33,
			AVP_NUMBEROFTRIGGERS	= 108,
			AVP_NUMBEROFCHANNELS	= 109,
			AVP_EVENTMODE			= 110,
			AVP_UPGRADETYPE			= 111,
			AVP_UPGRADEARG			= 112,
			AVP_MEMBANCK			= 113,
			AVP_PAYLOAD				= 114,
			AVP_G2PWD				= 115,
			AVP_G2NSI				= 116,
			AVP_G2Q					= 117,
			AVP_READERINFO			= 118,
			AVP_RF_REGULATION		= 119,
			AVP_RFCHANNEL			= 120,
			AVP_SUBCMD				= 121,
			AVP_RSSI				= 122,
			AVP_OPTION				= 123,
			AVP_XPC					= 124
		}

		#endregion // Private Members
	}
}
