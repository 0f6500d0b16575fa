using FinalSpike.Host;

public static class Program
{
    public static void Main(string[] args)
    {
        var host = new GameHost();
        host.Load(args.Length > 0 ? args[0] : "Title");
        host.Run(System.Console.In);
    }
}
