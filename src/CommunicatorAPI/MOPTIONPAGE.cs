namespace CommunicatorAPI
{
    public enum MOPTIONPAGE
    {
        MOPT_GENERAL_PAGE = 0,
        MOPT_PRIVACY_PAGE = 1,
        MOPT_EXCHANGE_PAGE = 2,
        MOPT_ACCOUNTS_PAGE = 3,
        MOPT_CONNECTION_PAGE = 4,
        MOPT_PREFERENCES_PAGE = 5,
        MOPT_SERVICES_PAGE = 6,
        MOPT_PHONE_PAGE = 7
    }
}
