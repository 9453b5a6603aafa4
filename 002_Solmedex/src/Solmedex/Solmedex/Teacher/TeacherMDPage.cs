namespace Solmedex.Teacher
{
    public class TeacherMDPage : RoleMDPage
    {
    }
}
