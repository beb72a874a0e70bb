namespace Moles
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (MoleGame game = new MoleGame())
            {
                Stubs.VirtualPads.AttachIfSet();
                game.Run();
            }
        }
    }
#endif
}
