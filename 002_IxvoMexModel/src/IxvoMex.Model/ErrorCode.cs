namespace IxvoMex.Model
{
    // Server error codes (GenericJSONResponse.ErrorCode); the backend answers with the same numbers.
    public enum ErrorCode
    {
        DuplicateRequest = 1,
        TableNotFree = 2,
        OrderAlreadyPlaced = 3,
        Other = 4,
        PhoneNumberAlreadyExist = 5
    }

    public enum ServerErroCode
    {
        PhoneNumberAlreadyExist = ErrorCode.PhoneNumberAlreadyExist
    }
}
