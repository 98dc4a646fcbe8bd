namespace ZennoNor
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (ZennoNor game = new ZennoNor())
            {
                game.Run();
            }
        }
    }
#endif
}
