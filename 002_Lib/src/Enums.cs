namespace Lib
{
    public class Enums
    {
    }
}
