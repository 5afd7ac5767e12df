namespace ElbeVex.Model.CommApi.ApiErrorCodes
{
    /// <summary>
    /// The meta.apiCode of every API answer.
    /// </summary>
    public enum ApiCode
    {
        Success = 0,
        InvalidRequest = 1,
        UserExists = 2,
        WrongCredentials = 3,
        UnknownUser = 4,
        InvalidPromoCode = 5
    }
}
