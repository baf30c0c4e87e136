using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Controller.BusyObjects
{
    /// <summary>
    /// Static facade over the legacy accounting engine. Each engine object is created by its ProgID
    /// on first use, held for the rest of the session and called late-bound by the callers; the
    /// objects are released together by releaseAll (or one by one through releaseCom).
    /// Creation goes through COM where the runtime offers it; where it does not (Mono), a class
    /// carrying a matching [ProgId] is looked up in the loaded assemblies and in the assemblies
    /// beside the program.
    /// </summary>
    public static class BusyObj
    {
        public const string PROGID_OTHER_SERVICES = "BMExt.COtherServices";
        public const string PROGID_OTHER_SERVICES1 = "BMExt.COtherServices1";
        public const string PROGID_OTHER_SERVICES_EXT = "BMExt.COtherServicesExt";
        public const string PROGID_FIXED_INTERFACE = "BM2L.CFixedInterface";
        public const string PROGID_FIXED_INTERFACE1 = "BM2L.CFixedInterface1";
        public const string PROGID_MASTER_SERVICES = "BM2L.CMasterServices";
        public const string PROGID_COMMON_LIBRARY = "BM2L.CCommonLibrary";
        public const string PROGID_COMPANY = "BM2L.CCompany";
        public const string PROGID_PROCESSES_WITH_EVENTS = "BMExt.CProcessesWithEvents";
        public const string PROGID_DATA_MANAGER = "BM2L.CDataManager";
        public const string PROGID_PROCESSES = "BMExt.CProcesses";
        public const string PROGID_REWRITE = "BM2L.CRewrite";
        public const string PROGID_BUSY_EXT = "BMExt.CBusyExt";
        public const string PROGID_TRAN_SERVICES = "BMExt.CTranServices";
        public const string PROGID_REF_AUTO_ADJUST = "BM2L.CRefAutoAdjust";

        private static readonly object gate = new object();
        private static readonly Dictionary<string, object> held = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private static Dictionary<string, Type> standInTypes;

        /// <summary>
        /// The open company and year, set by whoever opens the company.
        /// </summary>
        public static string compCode;
        public static bool isSqlDb;
        public static int fy;
        public static string accessDbPath;

        public static dynamic os { get { return get(PROGID_OTHER_SERVICES); } }
        public static dynamic os1 { get { return get(PROGID_OTHER_SERVICES1); } }
        public static dynamic osExt { get { return get(PROGID_OTHER_SERVICES_EXT); } }
        public static dynamic fi { get { return get(PROGID_FIXED_INTERFACE); } }
        public static dynamic fi1 { get { return get(PROGID_FIXED_INTERFACE1); } }
        public static dynamic ms { get { return get(PROGID_MASTER_SERVICES); } }
        public static dynamic cl { get { return get(PROGID_COMMON_LIBRARY); } }
        public static dynamic comp { get { return get(PROGID_COMPANY); } }
        public static dynamic cPWE { get { return get(PROGID_PROCESSES_WITH_EVENTS); } }
        public static dynamic dataManager { get { return get(PROGID_DATA_MANAGER); } }
        public static dynamic cProcess { get { return get(PROGID_PROCESSES); } }
        public static dynamic cRewrite { get { return get(PROGID_REWRITE); } }
        public static dynamic busyExt { get { return get(PROGID_BUSY_EXT); } }
        public static dynamic ts { get { return get(PROGID_TRAN_SERVICES); } }
        public static dynamic cRefAutoAdjust { get { return get(PROGID_REF_AUTO_ADJUST); } }

        /// <summary>
        /// The held object for a ProgID, created on first use.
        /// </summary>
        private static object get(string progId)
        {
            lock (gate)
            {
                if (held.TryGetValue(progId, out object obj) && obj != null)
                    return obj;
                obj = createObject(progId);
                held[progId] = obj;
                return obj;
            }
        }

        /// <summary>
        /// Creates a fresh engine object into obj (for objects the caller owns, such as
        /// BM2L.CPRScripts). False when the ProgID cannot be created.
        /// </summary>
        public static bool initCom(ref object obj, string progId)
        {
            try
            {
                obj = createObject(progId);
                return obj != null;
            }
            catch
            {
                obj = null;
                return false;
            }
        }

        /// <summary>
        /// Releases an object created by initCom and clears the reference.
        /// </summary>
        public static void releaseCom(ref object obj)
        {
            object o = obj;
            obj = null;
            release(o);
        }

        /// <summary>
        /// Releases every held engine object; the next use creates them again.
        /// </summary>
        public static void releaseAll()
        {
            List<object> objs;
            lock (gate)
            {
                objs = new List<object>(held.Values);
                held.Clear();
            }
            foreach (object o in objs)
                release(o);
        }

        private static void release(object o)
        {
            if (o == null) return;
            if (Marshal.IsComObject(o))
                ComDispatcher.Invoke(() => Marshal.FinalReleaseComObject(o));
            else if (o is IDisposable d)
                d.Dispose();
        }

        /// <summary>
        /// Runs work with the facade switched to another financial year, then switches back.
        /// </summary>
        public static void runInFinancialYear(int year, Action work)
        {
            runInFinancialYear(year, () => { work(); return true; });
        }

        public static T runInFinancialYear<T>(int year, Func<T> work)
        {
            int saved = fy;
            fy = year;
            try
            {
                return work();
            }
            finally
            {
                fy = saved;
            }
        }

        /// <summary>
        /// Creates an engine object by ProgID: through COM when the runtime can, else from a class
        /// with that [ProgId]. Throws when neither exists.
        /// </summary>
        public static object createObject(string progId)
        {
            Type type = null;
            try
            {
                type = Type.GetTypeFromProgID(progId);
            }
            catch (NotImplementedException)
            {
                // No unmanaged activation in this runtime.
            }
            catch (PlatformNotSupportedException)
            {
            }
            if (type == null)
                type = findStandInType(progId);
            if (type == null)
                throw new COMException("Cannot create engine object " + progId);
            Type t = type;
            return ComDispatcher.Invoke(() => Activator.CreateInstance(t));
        }

        /// <summary>
        /// The class carrying [ProgId(progId)] among the loaded assemblies and the assemblies in
        /// the program's folder, or null.
        /// </summary>
        public static Type findStandInType(string progId)
        {
            lock (gate)
            {
                if (standInTypes == null)
                {
                    standInTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
                    foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                        addProgIdTypes(a);
                }
                if (standInTypes.TryGetValue(progId, out Type found))
                    return found;
                // Assemblies beside the program that are not loaded yet.
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                HashSet<string> loaded = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    loaded.Add(a.GetName().Name);
                foreach (string file in Directory.GetFiles(dir, "*.dll"))
                {
                    if (loaded.Contains(Path.GetFileNameWithoutExtension(file))) continue;
                    try
                    {
                        addProgIdTypes(Assembly.LoadFrom(file));
                    }
                    catch
                    {
                        // Not a loadable managed assembly.
                    }
                }
                standInTypes.TryGetValue(progId, out found);
                return found;
            }
        }

        private static void addProgIdTypes(Assembly a)
        {
            if (a.IsDynamic) return;
            Type[] types;
            try
            {
                types = a.GetExportedTypes();
            }
            catch
            {
                return;
            }
            foreach (Type t in types)
            {
                if (!t.IsClass || t.IsAbstract) continue;
                ProgIdAttribute attr = (ProgIdAttribute)Attribute.GetCustomAttribute(t, typeof(ProgIdAttribute), false);
                if (attr != null && !standInTypes.ContainsKey(attr.Value))
                    standInTypes[attr.Value] = t;
            }
        }

        /// <summary>
        /// The engine's install folder: where the COM server of BM2L.CFixedInterface is registered,
        /// else the folder of the assembly that stands in for it, else the program's folder.
        /// </summary>
        public static string detectBusyPath()
        {
            try
            {
                Type comType = Type.GetTypeFromProgID(PROGID_FIXED_INTERFACE);
                if (comType != null)
                {
                    using (var key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("CLSID\\{" + comType.GUID + "}\\InprocServer32")
                                     ?? Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("CLSID\\{" + comType.GUID + "}\\LocalServer32"))
                    {
                        string server = key?.GetValue("") as string;
                        if (!string.IsNullOrEmpty(server))
                            return Path.GetDirectoryName(server.Trim('"'));
                    }
                }
            }
            catch (NotImplementedException)
            {
            }
            catch (PlatformNotSupportedException)
            {
            }
            Type standIn = findStandInType(PROGID_FIXED_INTERFACE) ?? findStandInType(PROGID_COMPANY);
            if (standIn != null && !string.IsNullOrEmpty(standIn.Assembly.Location))
                return Path.GetDirectoryName(standIn.Assembly.Location);
            return AppDomain.CurrentDomain.BaseDirectory;
        }
    }
}
