/*
 * Carries one saved parameter value to event handlers: its index, value, alias, ConFactor text,
 * whether it changes an existing value, and that value's earlier text.
 */
using System;

namespace Presentation.ViewModels
{
    public class ParamValueSavedEventArgs : EventArgs
    {
        public int ParameterIndex { get; set; }
        public string ParameterValue { get; set; }
        public string Alias { get; set; }
        public string ConFactor { get; set; }
        public bool IsModify { get; set; }
        public string OriginalValue { get; set; }

        /// <summary>
        /// isModify and originalValue default to false and null, so a call that adds a new value
        /// can omit both.
        /// </summary>
        public ParamValueSavedEventArgs(int index, string value, string alias, string conFactor, bool isModify = false, string originalValue = null)
        {
            ParameterIndex = index;
            ParameterValue = value;
            Alias = alias;
            ConFactor = conFactor;
            IsModify = isModify;
            OriginalValue = originalValue;
        }
    }
}
