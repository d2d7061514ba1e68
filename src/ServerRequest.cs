/// <summary>
/// The server's requests; each is posted to the endpoint of its own name.
/// </summary>
public enum ServerRequest
{
    CreateAccount,
    PasswordReset,
    SetAccountData,
    ChangeNickname,
    RegisterMobile,
    GetFriends,
    AddFriend,
    DeleteFriend,
    GetCustomerEsns,
    AuthUser,
    GetInfo,
    kValidateEmailExists,
    KValidateUserName,
    GetBag,
    UpdateBag,
    AddClubToBag,
    DeleteClubFromBag
}
