namespace PublicHousingApp.Host;

public static class Program
{
    /// <summary>
    /// Starts the app and keeps it running until standard input ends; then the app goes to sleep
    /// and the host exits. Dialogs read their answers from standard input meanwhile.
    /// </summary>
    public static void Main()
    {
        var host = PhoneHost.Start();
        while (Console.In.Peek() >= 0)
            Thread.Sleep(200);
        host.Sleep();
    }
}
