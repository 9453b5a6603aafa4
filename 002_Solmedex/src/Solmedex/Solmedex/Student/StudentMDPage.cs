namespace Solmedex.Student
{
    public class StudentMDPage : RoleMDPage
    {
    }
}
