using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Object = System.Object;
using System.Data.Entity;

public partial class G7985C09
{
    private void ExecuteConvertToInt64()
    {
        ulong truncated;
        double value;
        short mask = -1;
        value = I71DEC18.H3163D01().B7AED394();
        truncated = (ulong)(long)value;
        // NaN fails both comparisons, so it is flagged like out-of-range input; the flag is
        // 1882430238 then, otherwise mask ^ -1 gives 0.
        I71DEC18.HC972B21(new G7985C09.K03C8EBB(new G7985C09.F0B73A30((long)truncated), !(value > -
        9.223372036854778e+18) || !(value < 9.223372036854776e+18) ? ~mask - -1882430238 : mask ^ -1));
    }

    /// <summary>
    /// Pops the top stack value and stores it into the slot whose index is read from J0309DA9.
    /// </summary>
    private void ExecuteStoreVariable()
    {
        short index = J0309DA9.FA13E128();
        G7985C09.O89AD2BA value = I71DEC18.H3163D01();
        I71DEC18.J618BC10(index, value);
    }
}
