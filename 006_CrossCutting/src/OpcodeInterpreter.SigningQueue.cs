/*
 * Collects attachment rows that are waiting to be signed and turns them into sign requests that
 * are queued in batches. It also hosts several stack-machine handlers for the interpreter. On the
 * signing path, B5CBCE9C reads two row sets through IE4AD72F and IA1D0D66, which resolve stored
 * paths through A89AC22E and MED73FD8. It builds one request per usable row and passes the list to
 * A9C8EFBC. A9C8EFBC filters the list through New_4BB5FC54, splits off DLP requests with
 * New_F6ECE1D3, then hands both lists to GAAA41F5. On the interpreter side, each Execute handler
 * pops and pushes ValueHolder items on the shared _frame and reads its operands from _reader in a
 * fixed order.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Web;
using System.Collections.Generic;
using Domain;
using Newtonsoft.Json;
using BouncyCastle = Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Signers;

public partial class OpcodeInterpreter
{
    void F1012E2F()
    {
        // Requeueing happens only when A0F982D3.F50090AF() returns more than 3; otherwise the
        // method does nothing.
        if (A0F982D3.F50090AF() > 3)
        {
            var summaries = A0F982D3.IBF6B2FA("crca_file_sign", TimeSpan.FromMinutes(15));
            // Summaries are handled in ascending docId order, so requeue log lines and calls
            // follow attachment order.
            foreach (LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A7B41D59 summary in summaries.OrderBy(item => item.docId).ToList())
            {
                N7FD1E06.IND30E08(null, F82B6398.IE680D93.IC84BE0C, "PUTTING DOC ID " + summary.docId + " BACK IN QUEUE");
                int docSignId = 0;
                try
                {
                    // A missing row or a value that won't parse is swallowed here, and docSignId
                    // stays 0; the requeue below still runs.
                    docSignId = int.Parse(IA9E0F8E.FB93F18A("SELECT DocSignID FROM CrossedCA_Document_Sign WHERE AttachmentID=" + summary.docId).ToString());
                }
                catch { }
                A0F982D3.LF7CFF47(summary.docId);
            }
        }
    }
    public List<AAF8CE7F> IE4AD72F()
    {
        List<AAF8CE7F> result = new List<AAF8CE7F>();
        // Picks rows in PROCESSING status whose CANCELLED flag is not 1, with a NULL flag counted
        // as 0, lowest AttachmentId first.
        string query = string.Format("Select AttachmentID, ExternalRefId, Signatories,AttachmentPath, IsOffice, IsInitiatorTheSigner FROM CrossedCA_Document_Sign WHERE DocSignStatus= 'PROCESSING' AND ISNULL(CANCELLED,0)!=1 ORDER BY AttachmentId ASC");
        Dictionary<string, object> data = PA8A7028.EAF32264(query);
        B9C10D37.KB4BF2F5<AAF8CE7F> mapper = new B9C10D37.KB4BF2F5<AAF8CE7F>(data);
        List<AAF8CE7F> rows = mapper.O44B5CC9();
        if (rows != null && rows.Count > 0)
        {
            rows.ForEach(row =>
            {
                try
                {
                    // The row's stored path is overwritten with the resolved one, which may be
                    // "NF" or "", and the row is still added.
                    row.AttachmentPath = A89AC22E(row.AttachmentPath);
                    result.Add(row);
                    N7FD1E06.IND30E08(null, F82B6398.IE680D93.IC84BE0C, row.AAttachmentID.ToString() + " IS GOING TO DIGITAL SIGN");
                }
                catch (Exception ex)
                {
                    N7FD1E06.IND30E08(ex, F82B6398.IE680D93.EA35E72C, row.AAttachmentID + " DIGITLA SIGN ERROR");
                    // This return only leaves the lambda for the current row; ForEach goes on with
                    // the next row, so one bad row does not stop the rest.
                    return;
                }
            });
        }
        return result;
    }
    public string A89AC22E(string attachmentPath)
    {
        string fullPath;
        // A rooted path is checked as it stands; a relative path is rebuilt under the
        // A3113D01("D") base plus a sub-folder chosen from the path text.
        if (Path.IsPathRooted(attachmentPath))
        {
            if (File.Exists(attachmentPath))
                fullPath = attachmentPath;
            else
                fullPath = "NF";
        }
        else
        {
            string directory = L35B7F2E.A3113D01("D");
            string subFolder = MED73FD8(attachmentPath);
            if (!string.IsNullOrWhiteSpace(subFolder))
                directory = directory + subFolder;
            else
                return "";
            // Example: base "X", sub-folder "\F", relative path "a.pdf" gives "X\F\a.pdf", which
            // is returned only if that file exists.
            directory = Path.Combine(directory, attachmentPath);
            if (File.Exists(directory))
                fullPath = directory;
            else
                fullPath = "NF";
        }
        return fullPath;
    }
    string MED73FD8(string path)
    {
        // Matching is a case-insensitive substring test and the first hit wins. Longer markers are
        // therefore tested before the shorter markers they contain, such as "LeAvegAP" before
        // "LeAveg". Reordering the branches would send those paths to the wrong folder. A null
        // path throws.
        string folder = "";
        if (path.IndexOf("LeAvegAP", StringComparison.OrdinalIgnoreCase) > -1)
            folder = "\\JC386E6E";
        else if (path.IndexOf("LeAvegLS", StringComparison.OrdinalIgnoreCase) > -1)
            folder = "\\C475FB3B";
        else if (path.IndexOf("LeAvegSupp", StringComparison.OrdinalIgnoreCase) > -1)
            folder = "\\ME4A6DA4";
        else if (path.IndexOf("LeAveg", StringComparison.OrdinalIgnoreCase) > -1)
            folder = "\\CA090589";
        else if (path.IndexOf("RTOEmpDoc", StringComparison.OrdinalIgnoreCase) > -1 || path.IndexOf("EmpDoc", StringComparison.OrdinalIgnoreCase) > -1)
            folder = "\\B2011B75";
        else if (path.IndexOf("EveDemiahEmp/Doc", StringComparison.OrdinalIgnoreCase) > -1)
            folder = "\\CA55A9C7";
        else if (path.IndexOf("DemiahUploads", StringComparison.OrdinalIgnoreCase) > -1)
            folder = "\\E7AEC294";
        else if (path.IndexOf("EveDemiah", StringComparison.OrdinalIgnoreCase) > -1)
            folder = "\\F92F9A04";
        else if (path.IndexOf("SharAvLea", StringComparison.OrdinalIgnoreCase) > -1)
            folder = "\\JE17559F";
        else if (path.IndexOf("SharAvLS", StringComparison.OrdinalIgnoreCase) > -1)
            folder = "\\F98F62F3";
        else if (path.IndexOf("SharAvSup", StringComparison.OrdinalIgnoreCase) > -1)
            folder = "\\D401BF09";
        else if (path.IndexOf("ShareAvow", StringComparison.OrdinalIgnoreCase) > -1)
            folder = "\\A38BC5EF";
        else
            return "NF";

        return folder;
    }
    public List<AAF8CE7F> IA1D0D66()
    {
        List<AAF8CE7F> result = new List<AAF8CE7F>();
        // Picks rows in DIGISIGNED, DIGIRETRY or SIGNED status that are not cancelled and whose
        // IsAccessible flag is NULL or 0.
        string query = string.Format("Select AttachmentID, ExternalRefId, Signatories,AttachmentPath, IsOffice, IsInitiatorTheSigner, IsStampedAtNonText FROM CrossedCA_Document_Sign WHERE DocSignStatus in ('DIGISIGNED', 'DIGIRETRY','SIGNED') AND ISNULL(CANCELLED,0)!=1 AND (IsAccessible IS NULL OR IsAccessible = 0) ORDER BY AttachmentId ASC");

        Dictionary<string, object> data = PA8A7028.EAF32264(query);
        B9C10D37.KB4BF2F5<AAF8CE7F> mapper = new B9C10D37.KB4BF2F5<AAF8CE7F>(data);
        List<AAF8CE7F> rows = mapper.O44B5CC9();
        if (rows != null && rows.Count > 0)
        {
            rows.ForEach(row =>
            {
                try
                {
                    // Unlike IE4AD72F, the resolved path is only used for the existence check; the
                    // row keeps its stored AttachmentPath.
                    string fullPath = A89AC22E(row.AttachmentPath);

                    // "NF" and "" never name an existing file, so rows that could not be resolved
                    // are logged and dropped here.
                    if (File.Exists(fullPath))
                        result.Add(row);
                    else
                        N7FD1E06.IND30E08(null, F82B6398.IE680D93.IC84BE0C, row.AAttachmentID.ToString() + " DOESNT EXIST IN PATH. " + fullPath);
                }
                catch (Exception ex)
                {
                    N7FD1E06.IND30E08(ex, F82B6398.IE680D93.EA35E72C, row.AAttachmentID.ToString() + " DIGITLA SIGN ERROR");
                    return;
                }
            });
        }
        return result;
    }
    void B5CBCE9C()
    {
        // A0F982D3.C1FE640F() runs before either candidate list is read.
        A0F982D3.C1FE640F();
        List<LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0> requests = new List<LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0>();
        List<AAF8CE7F> signCandidatesWithSigFieldsAlso = IE4AD72F();
        List<AAF8CE7F> signCandidatesAlreadySigned = IA1D0D66();
        foreach (AAF8CE7F candidateFile in signCandidatesWithSigFieldsAlso)
        {
            // AAttachmentID is read through ToString and int.Parse, so a non-numeric id throws
            // FormatException out of this method; ids of 0 or below are skipped.
            if (candidateFile.AAttachmentID != null && int.Parse(candidateFile.AAttachmentID.ToString()) > 0)
            {
                // Ids for which A0F982D3.JA9CFC08 returns true get no request and are not
                // requeued.
                if (!A0F982D3.JA9CFC08(int.Parse(candidateFile.AAttachmentID.ToString())))
                {
                    if (File.Exists(HttpContext.Current.Server.MapPath(candidateFile.AttachmentPath)))
                    {
                        LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0 request = new LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0();
                        request.IC84BE0C = candidateFile.AAttachmentID.ToString();
                        request.B67ABC7E = candidateFile.ExternalRefId;
                        // Pending rows send their signatories as JSON, while already-signed rows
                        // below send "[]".
                        request.IF5300F9 = JsonConvert.SerializeObject(candidateFile.Signatories);
                        request.F932EF07.Add(candidateFile.AttachmentPath);
                        request.B582B51F = new List<int>();
                        request.B582B51F.Add(Convert.ToInt32(candidateFile.AAttachmentID));
                        request.C0416372 = true;
                        request.B233A70E = candidateFile.IsOffice == "1";
                        // Both "1" and "True" count as the initiator signing; any other value,
                        // including null, takes the I6EB14DE branch.
                        if (candidateFile.IsInitiatorTheSigner == "1" || candidateFile.IsInitiatorTheSigner == "True")
                            request.E8085EAF = LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.B580FA7E.IC1D9283;
                        else
                            request.E8085EAF = LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.B580FA7E.I6EB14DE;

                        request.E6457116 = "professional";
                        request.IB934F37 = false;
                        requests.Add(request);
                    }
                    else
                    {
                        // When the mapped file is missing, the id goes through JA31ABF5 and then
                        // LF7CFF47, the same pair of calls used for the second list.
                        A0F982D3.JA31ABF5(new List<int>() { int.Parse(candidateFile.AAttachmentID.ToString()) });
                        A0F982D3.LF7CFF47(int.Parse(candidateFile.AAttachmentID.ToString()));
                    }
                }
            }

        }
        foreach (AAF8CE7F candidateFile in signCandidatesAlreadySigned)
        {
            if (candidateFile.AAttachmentID != null && int.Parse(candidateFile.AAttachmentID.ToString()) > 0)
            {
                if (!A0F982D3.JA9CFC08(int.Parse(candidateFile.AAttachmentID.ToString())))
                {
                    if (File.Exists(HttpContext.Current.Server.MapPath(candidateFile.AttachmentPath)))
                    {
                        LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0 request = new LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0();
                        request.IC84BE0C = candidateFile.AAttachmentID.ToString();
                        request.B67ABC7E = candidateFile.ExternalRefId;
                        request.IF5300F9 = "[]";
                        request.F932EF07.Add(candidateFile.AttachmentPath);
                        request.B582B51F = new List<int>();
                        request.B582B51F.Add(Convert.ToInt32(candidateFile.AAttachmentID));
                        request.C0416372 = true;
                        // Only the exact text "True" sets this flag; "1" or "true" leave it false.
                        request.E69C27B2 = candidateFile.IsStampedAtNonText == "True";
                        request.E8901CE5 = true;
                        request.E8085EAF = LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.B580FA7E.I6EB14DE;
                        // The request type is what A0E6D24F compares, so this value separates
                        // post-signed requests from the "professional" ones above.
                        request.E6457116 = "professional_postsigned";
                        request.IB934F37 = false;
                        requests.Add(request);
                    }
                    else
                    {
                        A0F982D3.JA31ABF5(new List<int>() { int.Parse(candidateFile.AAttachmentID.ToString()) });
                        A0F982D3.LF7CFF47(int.Parse(candidateFile.AAttachmentID.ToString()));
                    }
                }
            }
        }
        A9C8EFBC(requests);
    }

    void A9C8EFBC(List<LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0> requests)
    {
        // The batch is a filtered subset of requests, but dlpFiles below is taken from the full
        // list, so a DLP request can land in both.
        List<LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0> batch = New_4BB5FC54(requests);
        var summary = A87AB6AA("crca_file_sign");
        List<LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0> dlpFiles = New_F6ECE1D3(requests);
        // Every attachment id in the batch goes to JA31ABF5 once, deduplicated across requests,
        // before any file is offered to B28ECD30.
        A0F982D3.JA31ABF5(batch.SelectMany(item => item.B582B51F).Distinct().ToList());
        foreach (LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0 file in batch)
        {
            bool result = A0F982D3.B28ECD30(file);
            if (result)
            {
                // The log line marks a batch entry whenever B582B51F is non-null; B5CBCE9C sets it
                // on each request it builds.
                N7FD1E06.IND30E08(null, F82B6398.IE680D93.IC84BE0C, "ATTACHMENT " + file.IC84BE0C + string.Format(@" IS GOING INSIDE QUEUE{0}", file.B582B51F != null ? " BATCH" : ""));
            }
        }
        GAAA41F5(batch, dlpFiles);
    }
    bool A0E6D24F(List<LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0> requests)
    {
        // Returns true as soon as two compared requests differ in E6457116. Equal followers of the
        // current item are removed from the caller's list as they are compared. Example: types [a,
        // a, b]: at i=0 the second "a" is removed, leaving [a, b]; then "b" differs and the method
        // returns true.
        bool hasMixedTypes = false;
        for (int i = 0; i < requests.Count; i++)
        {
            LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0 current = requests[i];
            int j = i + 1;
            while (j < requests.Count)
            {
                LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0 next = requests[j];
                if (current.E6457116 != next.E6457116)
                {
                    hasMixedTypes = true;
                    break;
                }

                // Remove the processed item and recalculate the list length
                requests.RemoveAt(j);
            }
            if (hasMixedTypes == true)
                break;
        }
        return hasMixedTypes;
    }

    List<LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0> New_F6ECE1D3(List<LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0> requests)
    {
        // A null B7DFB5F7 throws here, because ToLower is called before the comparison. The match
        // is case-insensitive, so "DLP" and "dlp" both qualify.
        List<LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0> dlpFiles = requests.Where(item => item.B7DFB5F7.ToLower() == "dlp").ToList();
        // The DLP list is published in application state, which is visible to every request of the
        // web application.
        HttpContext.Current.Application["lockSignDocumentbuilkdlp"] = dlpFiles;
        N7FD1E06.IND30E08(null, F82B6398.IE680D93.IC84BE0C, "INSIDE -- " + "----" + "❗DLP FILES COUNT WITH IN SIGN BATCH QUEUE - " + dlpFiles.Count);
        return dlpFiles;
    }
    public List<LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0> New_4BB5FC54(List<LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0> requests)
    {
        List<LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0> batch = new List<LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0>();
        // Reference ids already held by A0F982D3.CE07BB1F() decide what is excluded. When there
        // are none, every request goes into the batch unchanged.
        List<string> currentRefIds = A0F982D3.CE07BB1F().Select(item => item.EA401BC4).Distinct().ToList();
        List<string> reqExternalRefIds = requests.Where(item => false == string.IsNullOrWhiteSpace(item.B67ABC7E)).Select(item => item.B67ABC7E).Distinct().ToList();
        List<string> reqNonExternalRefIds = requests.Where(item => string.IsNullOrWhiteSpace(item.B67ABC7E)).Select(item => item.F932EF07.FirstOrDefault()).Distinct().ToList();
        if (currentRefIds.Count == 0)
        {
            batch.AddRange(requests);
        }
        else if (currentRefIds.Count != 0)
        {
            // Requests with an external ref id are grouped per ref, and any ref already present in
            // currentRefIds is excluded.
            var filteredExternalGroup = from req in requests
                                        where reqExternalRefIds.Contains(req.B67ABC7E) &&
                                              currentRefIds.Contains(req.B67ABC7E) == false
                                        group req by req.B67ABC7E into grouped
                                        select grouped;
            List<LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A7B41D59> foundSpecificExternalRefIdInSummaryList = A0F982D3.IFC182C1(reqExternalRefIds);
            // External groups are added only when IFC182C1 finds no summary for any of the
            // requested ref ids; a single hit drops all external groups.
            if (foundSpecificExternalRefIdInSummaryList.Count == 0)
            {
                foreach (var grp in filteredExternalGroup)
                {
                    List<LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0> groupedReqs = grp.ToList();
                    groupedReqs.ForEach(item =>
                    {
                        item.IB934F37 = false;
                    });
                    batch.AddRange(groupedReqs);
                }
            }
            // Requests without an external ref id are keyed by their first path, which is tested
            // against the same currentRefIds. Example: currentRefIds {R1} and requests A(ref R1),
            // B(ref R2), C(no ref, path p). If IFC182C1 finds nothing, the batch is B then C.
            var filteredNonExternalGroup = requests.Where(item =>
            reqNonExternalRefIds.Contains(item.F932EF07.FirstOrDefault()) && currentRefIds.Contains(item.F932EF07.FirstOrDefault()) == false).GroupBy(item => item.F932EF07.FirstOrDefault());
            foreach (var grp in filteredNonExternalGroup)
            {
                List<LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0> groupedReqs = grp.ToList();
                groupedReqs.ForEach(item =>
                {
                    // Every request taken into the batch through either group branch has IB934F37
                    // set to false.
                    item.IB934F37 = false;
                });
                batch.AddRange(groupedReqs);
            }
        }
        return batch;
    }

    public void GAAA41F5(List<LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0> signFiles, List<LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0> dlpFiles)
    {
        int signedCount = 0;
        if (signFiles.Count > 0)
            signedCount = G95EFFF4C(signFiles);
        else
            N7FD1E06.IND30E08(null, F82B6398.IE680D93.IC84BE0C, "no files found inside sign batch");

        if (dlpFiles.Count > 0)
            JD4AD9A0(dlpFiles, signedCount + 1);
        else
            N7FD1E06.IND30E08(null, F82B6398.IE680D93.IC84BE0C, "no files found for dlp sign batch");
    }

    int G95EFFF4C(List<LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0> batch)
    {
        N7FD1E06.IND30E08(null, F82B6398.IE680D93.IC84BE0C, "INSIDE -- " + "sign" + "-" + A944E6D6() + "❗NO OF NON DLP ATTACHMENTS TO SIGN  - " + batch.Count);
        A0F982D3.IB660CCE(batch);
        // The count is returned only so that GAAA41F5 can number the DLP step.
        return batch.Count;
    }

    private void JD4AD9A0(List<LANDENO_SERVICES.FacadeModel.DigitalSignatureFacade.A1C16DB0> dlpFiles, int stepNo)
    {
        A0F982D3.E3227A73(dlpFiles);
        N7FD1E06.IND30E08(null, F82B6398.IE680D93.IC84BE0C, "INSIDE -- " + "sign" + "-" + A944E6D6() + PC4A3CE5("", stepNo) + "SB❗DLP FILES TO SIGN  - " + dlpFiles.Count);
        // Stored under a different application key from the one New_F6ECE1D3 uses, after E3227A73
        // has been given the list.
        HttpContext.Current.Application["lockSignDocumentdlp"] = dlpFiles;
    }

    private void ExecuteConvertLoadLocalNandLocal()
    {
        // The target type sits on top of the value, so it is popped first.
        ValueHolder targetType = _frame.Pop();
        ValueHolder value = _frame.Pop();
        _frame.Push(value.ConvertTo((Type)targetType.GetValue()));
        short index = _reader.ReadShort8();
        ValueHolder local = _frame.GetLocal(index);
        // The first local's copy is pushed and then popped again just below, so the converted
        // value stays on the stack. The net effect is that the converted value and NAND(first
        // local, second local) are pushed.
        _frame.Push(local.Copy());
        index = _reader.ReadShort8();
        local = _frame.GetLocal(index);
        ValueHolder copy = local.Copy();
        // ~a | ~b equals ~(a & b), which is a NAND. Example: 12 and 10 give 12 & 10 = 8, and ~8 =
        // -9.
        int left = ~_frame.Pop().ToInt32();
        int right = ~copy.ToInt32();
        _frame.Push(new Int32Holder(left | right));
    }

    private void ExecuteNandAddNandLocalLoadLastLocal()
    {
        ValueHolder top = _frame.Pop();
        int left = ~_frame.Pop().ToInt32();
        int right = ~top.ToInt32();
        ValueHolder combined = new Int32Holder(left | right);
        // The third item down is added to the NAND of the top two. Example: stack 5, 12, 10 with
        // 10 on top gives 5 + (-9) = -4.
        int addend = _frame.Pop().ToInt32();
        int combinedValue = combined.ToInt32();
        _frame.Push(new Int32Holder(addend + combinedValue));
        short index = _reader.ReadShort8();
        ValueHolder local = _frame.GetLocal(index);
        ValueHolder copy = local.Copy();
        // The sum just pushed is popped again and NANDed with the local. Example: -4 and local 3
        // give ~(-4 & 3) = ~0 = -1.
        int popped = ~_frame.Pop().ToInt32();
        int localBits = ~copy.ToInt32();
        _frame.Push(new Int32Holder(popped | localBits));
        // Index -1 is passed to GetLocal as it stands; its copy ends up on top of the stack.
        local = _frame.GetLocal(-1);
        _frame.Push(local.Copy());
    }

    private void ExecuteAddStoreStaticField()
    {
        ValueHolder top = _frame.Pop();
        int left = _frame.Pop().ToInt32();
        int right = top.ToInt32();
        ValueHolder sum = new Int32Holder(left + right);
        // The sum is computed before the token is read, and it is written through a
        // StaticFieldHolder built on the resolved token and this interpreter.
        int token = _reader.ReadInt1();
        ValueHolder target = new ObjectHolder(ResolveToken(token));
        ValueHolder reference = new StaticFieldHolder(target.GetValue(), this);
        reference.SetValue(sum);
    }

    private void ExecuteNandStoreLocalPopStoreLoadLocal()
    {
        ValueHolder top = _frame.Pop();
        int left = ~_frame.Pop().ToInt32();
        int right = ~top.ToInt32();
        ValueHolder combined = new Int32Holder(left | right);
        short index = _reader.ReadShort5();
        // The NAND result goes to the first local; the next stack item is then discarded, and the
        // one below it goes to the second local. At least four items must be on the stack.
        _frame.SetLocal(index, combined);
        _frame.Pop();
        index = _reader.ReadShort5();
        ValueHolder value = _frame.Pop();
        _frame.SetLocal(index, value);
        index = _reader.ReadShort5();
        value = _frame.GetLocal(index);
        // A copy of a third local is left on top of the stack.
        _frame.Push(value.Copy());
    }

    private void ExecuteCopyLocal()
    {
        // The source index is read before the destination index; a copy of the source local is
        // stored, not the same holder.
        short index = _reader.ReadShort4();
        ValueHolder local = _frame.GetLocal(index);
        ValueHolder copy = local.Copy();
        index = _reader.ReadShort4();
        _frame.SetLocal(index, copy);
    }

    private void ExecutePushInt32NandLocal()
    {
        int constant = _reader.ReadInt5();
        // The constant is pushed and popped again at once, so the only net change is
        // NAND(constant, local) on the stack. Example: 6 and 3 give ~(6 & 3) = ~2 = -3.
        _frame.Push(new Int32Holder(constant));
        short index = _reader.ReadShort6();
        ValueHolder local = _frame.GetLocal(index);
        ValueHolder copy = local.Copy();
        int popped = ~_frame.Pop().ToInt32();
        int localBits = ~copy.ToInt32();
        _frame.Push(new Int32Holder(popped | localBits));
    }

    private void ExecuteConvertTwice()
    {
        int token = _reader.ReadInt3();
        ValueHolder firstType = new ObjectHolder(ResolveToken(token));
        ValueHolder value = _frame.Pop();
        // The value is converted to the first resolved type and then to the second, in the order
        // of the two tokens.
        ValueHolder converted = value.ConvertTo((Type)firstType.GetValue());
        token = _reader.ReadInt3();
        ValueHolder secondType = new ObjectHolder(ResolveToken(token));
        _frame.Push(converted.ConvertTo((Type)secondType.GetValue()));
    }

    private void ExecuteSkipInt32()
    {
        int constant = _reader.ReadInt7();
        // The constant operand is read so the reader moves past it; the stack and locals are left
        // unchanged.
        new Int32Holder(constant);
    }

    private void NF2A7B2E()
    {
        // The top item becomes the right operand and the one below it the left, and the pair is
        // passed to NativeIntHolder.PC09DEA9 in that order.
        ValueHolder right = _frame.Pop();
        ValueHolder left = _frame.Pop();
        _frame.Push(NativeIntHolder.PC09DEA9(left, right));
    }
}
