/*
 * Gathers scheme check data in one object: item and BSDetail lists, scheme info, counts, prompts,
 * two SchemeMasterDTO lists, a VchConfigDTO and due-date settings, each behind a plain property
 * over one field. Property names differ from their fields in spelling and case, so callers must
 * use the property names as written.
 */
using Domain;
using System.Collections.Generic;

namespace Controller.DTOs
{
public partial class CheckSchemeDataDTO
{
    /// <summary>
    /// Every list and object reference starts null and is stored as given by the setter, so callers
    /// must check for null before iterating or reading through it.
    /// </summary>
    List<ItemDetail> itemDetailList;    
    public List<ItemDetail> itemDetails { get { return this.itemDetailList; } set { this.itemDetailList = value; } }
    
    List<BSDetail> bsDetails;    
    public List<BSDetail> bsDate { get { return this.bsDetails; } set { this.bsDetails = value; } }
    
    SchemeInfoDTO schemeInfo;    
    public SchemeInfoDTO schinfo { get { return this.schemeInfo; } set { this.schemeInfo = value; } }
    
    /// <summary>
    /// SchValName is an int backed by schValueName; PendingChits and ClosingChits are separate
    /// ints, with no check that they relate to each other.
    /// </summary>
    int schValueName;    
    public int SchValName { get { return this.schValueName; } set { this.schValueName = value; } }
    
    int pendingChits;    
    public int PendingChits { get { return this.pendingChits; } set { this.pendingChits = value; } }
    
    int closingChits;    
    public int ClosingChits { get { return this.closingChits; } set { this.closingChits = value; } }
    
    string prompts;    
    public string Prompts { get { return this.prompts; } set { this.prompts = value; } }
    
    bool allowMultipleSchemeCustomer;    
    public bool AllowMultipleSchemeCustomer { get { return this.allowMultipleSchemeCustomer; } set { this.allowMultipleSchemeCustomer = value; } }
    
    List<SchemeMasterDTO> acTypeList;    
    public List<SchemeMasterDTO> acTypeDetails { get { return this.acTypeList; } set { this.acTypeList = value; } }
    
    List<SchemeMasterDTO> schemeNameList;    
    public List<SchemeMasterDTO> schemeNameDetails { get { return this.schemeNameList; } set { this.schemeNameList = value; } }
    
    VchConfigDTO schemePaymentConfig;    
    public VchConfigDTO schempmntconfig { get { return this.schemePaymentConfig; } set { this.schemePaymentConfig = value; } }
    
    /// <summary>
    /// chitnoMaxInvestamount is a double with no cap check here, and noofdaysforduedate takes any
    /// int, including zero and negatives.
    /// </summary>
    double maxInvestAmount;    
    public double chitnoMaxInvestamount { get { return this.maxInvestAmount; } set { this.maxInvestAmount = value; } }
    
    int dueDateDays;    
    public int noofdaysforduedate { get { return this.dueDateDays; } set { this.dueDateDays = value; } }
    
    bool allowAdvDuePaid;    
    public bool canallowadvduepaid { get { return this.allowAdvDuePaid; } set { this.allowAdvDuePaid = value; } }
}
}
