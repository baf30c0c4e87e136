/*
 * Holds the settings for a master-lookup help list: status and name-display constants, name-length
 * limits, and fields such as record type, balance date, item, voucher and master-series codes. The
 * constructor obtains late-bound service objects from CommonServices and BusyObj, and several
 * property setters call into them. Because of this, the constructor must have run before RecType
 * or ItemCode is assigned. Some setters also write other fields: MastConfig copies NAType into
 * m_NAType, ShowAllMasters resets m_Status, RecType may fill m_MSCode, and ItemCode fills
 * m_ItemUnitName.
 */
using System;
using ADODB;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

public partial class CBrHelp1
{
    /// <summary>
    /// 0 is the value the ShowAllMasters setter writes into m_Status when that setting is switched
    /// off.
    /// </summary>
    public const int H1_STATUS_SHOW_ALL = 0;

    public const int H1_STATUS_UNAPPROVED_GC = 1;

    public const int H1_STATUS_DISABLED_GC = 2;

    /// <summary>
    /// These values share the int type of m_NAType, which the MastConfig setter copies from the
    /// config's NAType.
    /// </summary>
    public const int NA_BOTH = 0;

    public const int NA_NAME = 1;

    public const int NA_ALIAS = 2;

    public const int NA_ITEM_CODES = 3;

    public const int NA_MULTIPLE_ALIAS = 4;

    public const int ACC_NAME_LEN = 40;

    public const int GRP_NAME_LEN = 40;

    public const int CC_NAME_LEN = 40;

    public const int CUR_NAME_LEN = 15;

    public const int ITEM_NAME_LEN = 40;

    public const int ITEM_CATEGORY_LEN = 40;

    public const int CONTACT_NAME_LEN = 40;

    public const int MC_NAME_LEN = 40;

    public const int UNIT_NAME_LEN = 10;

    public const int BS_NAME_LEN = 40;

    public const int BS_SUBTOTAL_DESC_LEN = 40;

    public const int FORM_NAME_LEN = 10;

    public const int ST_NAME_LEN = 30;

    public const int PT_NAME_LEN = 30;

    public const int BROKER_NAME_LEN = 40;

    public const int BOM_NAME_LEN = 40;

    public const int AUTHOR_NAME_LEN = 40;

    public const int TDS_NAME_LEN = 40;

    public const int PARTY_NAME_LEN = 40;

    public const int BILL_REFGRP_NAME_LEN = 10;

    public const int EMP_NAME_LEN = 40;

    public const int SAL_COMPONENT_NAME_LEN = 40;

    private int m_nMaxElmt;

    private int m_nRecType;

    private Recordset m_Rst;

    private bool m_ShowCurBalAlso;

    private bool m_ShowAddnInfo;

    private string m_AddInfoFilter;

    private bool m_ShowAddnInfoBt;

    private DateTime m_Date;

    private long m_MCCode;

    private long m_ItemCode;

    private string m_ItemUnitName;

    private int m_MasterType;

    private GlobalConst.udtMastConfig m_MastConfig;

    private GlobalConst.udtUserProfile g_UserProfile;

    private long m_VchCode;

    private bool m_ShowAllMasters;

    private int m_Status;

    private long m_MSCode;

    private bool m_ShowAllMastForUser;

    /// <summary>
    /// Starts as "" and the SearchPrefix setter turns null into "", so this field is never null.
    /// </summary>
    private string m_SearchPrefix = "";

    /// <summary>
    /// The constructor sets this to "%" and m_LikeQryChar1 to "_", the SQL LIKE wildcards for any
    /// run of characters and for a single character.
    /// </summary>
    private string m_LikeQryChar;

    private string m_LikeQryChar1;

    private bool m_ShowAliasAsActualValue;

    private int m_IntelliSenseType;

    private int m_NAType;

    private Collection m_CurrentListCol;

    private int m_RecType1;

    private int m_RecType2;

    private long m_RecType3;

    /// <summary>
    /// Static, so this one flag is shared by every instance rather than kept per instance.
    /// </summary>
    private static bool _isGettingList;

    /// <summary>
    /// The service objects are dynamic, so member calls on them are bound at run time and a missing
    /// member fails only when it is called.
    /// </summary>
    private dynamic g_MS;

    private dynamic g_OS;

    private dynamic g_CL;

    private dynamic g_CC;

    private dynamic g_GC;

    public GlobalConst.udtMastConfig MastConfig
    {
        get
        {
            return m_MastConfig;
        }
        set
        {
            m_MastConfig = value;
            // Setting the whole config through this property keeps m_NAType equal to the config's
            // NAType.
            m_NAType = value.NAType;
        }
    }

    public bool ShowAllMasters
    {
        get
        {
            return m_ShowAllMasters;
        }
        set
        {
            m_ShowAllMasters = value;
            // Only switching off resets the status to H1_STATUS_SHOW_ALL; setting true leaves
            // m_Status unchanged.
            if (!m_ShowAllMasters)
            {
                m_Status = 0;
            }
        }
    }

    public bool ShowCurBalAlso
    {
        get
        {
            return m_ShowCurBalAlso;
        }
        set
        {
            m_ShowCurBalAlso = value;
        }
    }

    public int MaxElmt
    {
        get
        {
            return m_nMaxElmt;
        }
        set
        {
            m_nMaxElmt = value;
        }
    }

    public int RecType
    {
        get
        {
            return m_nRecType;
        }
        set
        {
            m_nRecType = value;
            // m_MSCode is overwritten only when three things hold: the current user's series group
            // code is nonzero, ShowAllMastForUser is false, and tagging is enabled for the master
            // type derived from the new record type. Otherwise the earlier MSCode stays.
            // ShowAllMastForUser therefore has to be set before RecType to have an effect.
            if (g_MS.GetMasterSeriesGrpCodeForCurUser() != 0 && !m_ShowAllMastForUser && g_OS.IfMasterSeriesTaggingEnableInMasterType(g_OS.GetMasterTypeFromRecType(m_nRecType)))
            {
                m_MSCode = (long)g_MS.GetMasterSeriesGrpCodeForCurUser();
            }
        }
    }

    public DateTime BalDate
    {
        get
        {
            return m_Date;
        }
        set
        {
            m_Date = value;
        }
    }

    public long MCCode
    {
        get
        {
            return m_MCCode;
        }
        set
        {
            m_MCCode = value;
        }
    }

    public long ItemCode
    {
        get
        {
            return m_ItemCode;
        }
        set
        {
            m_ItemCode = value;
            // Each assignment converts the code to a master name and then looks up that item's
            // main unit, so this setter depends on g_MS.
            m_ItemUnitName = (string)g_MS.GetItemMainUnitName(g_MS.MasterCode2NameIfExist(m_ItemCode));
        }
    }

    public long VchCode
    {
        get
        {
            return m_VchCode;
        }
        set
        {
            m_VchCode = value;
        }
    }

    public long MSCode
    {
        get
        {
            return m_MSCode;
        }
        set
        {
            m_MSCode = value;
        }
    }

    public bool ShowAllMastForUser
    {
        get
        {
            return m_ShowAllMastForUser;
        }
        set
        {
            m_ShowAllMastForUser = value;
        }
    }

    public int RecType1 { get => m_RecType1; set => m_RecType1 = value; }
    public int RecType2 { get => m_RecType2; set => m_RecType2 = value; }
    public long RecType3 { get => m_RecType3; set => m_RecType3 = value; }
    /// <summary>
    /// For example, RecType1 = 3 gives true, while 0 or any negative value gives false.
    /// </summary>
    public bool IsHelp2Search { get => RecType1 > 0; }
    public string SearchPrefix { get => m_SearchPrefix; set => m_SearchPrefix = value ?? ""; }

    public bool ShowAliasAsActualValue
    {
        get => m_ShowAliasAsActualValue;
        set => m_ShowAliasAsActualValue = value;
    }

    public CBrHelp1()
    {
        Controller.Services.CommonServices commonServices = new Controller.Services.CommonServices();
        g_GC = Controller.BusyObjects.BusyObj.createObject("BMDDC.CGC");
        g_MS = commonServices.getBusyObjMS();
        g_CC = commonServices.getBusyObjComp();
        g_OS = commonServices.getBusyObjOS();
        g_CL = commonServices.getBusyObjCL();
        m_ShowCurBalAlso = false;
        m_ShowAllMasters = false;
        m_AddInfoFilter = string.Empty;
        // The dynamic result is cast to int once here, so later changes on g_CC are not reflected
        // in this field.
        m_IntelliSenseType = (int)g_CC.IntelliSenseType;
        m_LikeQryChar = "%";
        m_LikeQryChar1 = "_";
        m_CurrentListCol = new Collection();
    }

    public void ShowAddnInfo(bool p_ShowAddnInfo)
    {
        m_ShowAddnInfo = p_ShowAddnInfo;
    }
}
