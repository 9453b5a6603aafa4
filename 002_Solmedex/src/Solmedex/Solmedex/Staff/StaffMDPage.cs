namespace Solmedex.Staff
{
    public class StaffMDPage : RoleMDPage
    {
    }
}
