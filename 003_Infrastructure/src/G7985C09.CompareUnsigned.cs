public partial class G7985C09
{
    private void CompareUnsigned()
    {
        ulong right, left;
        int result;
        G7985C09.O89AD2BA top = I71DEC18.H3163D01();
        left = I71DEC18.H3163D01().M80ADF0D();
        right = top.M80ADF0D();
        result = 0;
        if (left == right)
        {
            result = 1526767928;
        }
        else
        {
            if (left < right)
            {
                result = -383278799;
            }
        }

        I71DEC18.HC972B21(new G7985C09.I9849D3C(result));
    }
}
