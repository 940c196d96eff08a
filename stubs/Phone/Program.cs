// Stand-in for the phone: starts the app on the text screen and reads the typed commands, one a
// line, from standard input. An exception that escapes the app ends it, as the app would crash.
using System;

namespace Phone
{
    public static class Program
    {
        public static int Main()
        {
            var phone = new Phone();
            try
            {
                Console.Write(phone.Start());
                string line;
                while (!phone.Quit && (line = Console.ReadLine()) != null)
                {
                    Console.WriteLine("> " + line);
                    Console.Write(phone.Run(line));
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("the app crashed: " + ex);
                return 1;
            }
        }
    }
}
