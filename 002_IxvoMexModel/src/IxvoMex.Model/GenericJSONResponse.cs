/*
 * Generic response envelope carrying a typed Result, a status string S, messages and an error
 * code.
 */
using System;

namespace IxvoMex.Model
{
    public class GenericJSONResponse<T>
    {
        public T Result { get; set; }
        public string S { get; set; }
        public string ErrorMessage { get; set; }
        public string SuccessMessage { get; set; }
        public int ErrorCode { get; set; }

        public bool IsSuccess
        {
            get
            {
                // Success means S equals "success" ignoring case, so "SUCCESS" counts; a null S
                // counts as failure.
                return S != null && this.S.Equals("success", StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
