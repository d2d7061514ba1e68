namespace Data
{
    /// <summary>
    /// The stored login of a user: its local id and session.
    /// </summary>
    public class UserLoginData
    {
        public int Id { get; set; }
        public string SessionToken { get; set; }
    }
}
