namespace GMA.Droid
{
    public class MainActivity
    {
        public static void Main(string[] args) { }
    }
}
