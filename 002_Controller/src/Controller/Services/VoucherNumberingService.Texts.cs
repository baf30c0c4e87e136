using System;
using System.Text.RegularExpressions;
using Controller.DTOs;

namespace Controller.Services
{
    /// <summary>
    /// The numbering screen's choice lists: each choice shows as its enum name in words
    /// ("NotRequired" as "Not Required"); a text that is no choice gives 0.
    /// </summary>
    public partial class VoucherNumberingService
    {
        private static string num2Str<T>(int value) where T : struct
        {
            if (!System.Enum.IsDefined(typeof(T), value)) return string.Empty;
            return Regex.Replace(System.Enum.GetName(typeof(T), value), "(?<=[a-z])(?=[A-Z])", " ");
        }

        private static int str2Num<T>(string text) where T : struct
        {
            foreach (T item in System.Enum.GetValues(typeof(T)))
            {
                int value = Convert.ToInt32(item);
                if (string.Equals(num2Str<T>(value), (text ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase))
                    return value;
            }
            return 0;
        }

        public string numTypeNum2Str(int value) => num2Str<enuNumType>(value);
        public int numTypeStr2Num(string text) => str2Num<enuNumType>(text);
        public string frequencyNum2Str(int value) => num2Str<enuNumFreqType>(value);
        public int frequencyStr2Num(string text) => str2Num<enuNumFreqType>(text);
        public string embedDateNum2Str(int value) => num2Str<enuEmbedDateType>(value);
        public int embedDateStr2Num(string text) => str2Num<enuEmbedDateType>(text);
        public string duplicateActionNum2Str(int value) => num2Str<enuDuplicateActionType>(value);
        public int duplicateActionStr2Num(string text) => str2Num<enuDuplicateActionType>(text);
        public string blankActionNum2Str(int value) => num2Str<enuBlankActionType>(value);
        public int blankActionStr2Num(string text) => str2Num<enuBlankActionType>(text);
        public string embedFormatNum2Str(int value) => num2Str<enuEmbedFormatType>(value);
        public int embedFormatStr2Num(string text) => str2Num<enuEmbedFormatType>(text);

        public VoucherNumberingDTO load(int seriesCode) => voucherNumberingRepository.load(seriesCode);

        /// <summary>
        /// Makes the dto the numbering being edited, keeping the one before it for comparison.
        /// </summary>
        public void SetState(VoucherNumberingDTO dto, bool bulk)
        {
            previousNumbering = currentNumbering;
            currentNumbering = dto;
        }
    }
}
