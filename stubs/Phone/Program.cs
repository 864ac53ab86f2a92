// The phone as a console program: prints the screen, then reads one command a line from standard input.
using System;

namespace DorraNor.Phone
{
    static class Program
    {
        static void Main()
        {
            var phone = new PhoneSession(typeof(DorraNor.Droid.MainActivity));
            Console.WriteLine(phone.Launch());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line == "quit")
                    break;
                Console.WriteLine("> " + line);
                Console.WriteLine(phone.Do(line));
            }
        }
    }
}
