namespace Fed.Helpers
{
    using System.Threading.Tasks;

    public static class Connectivity
    {
        /// <summary>  
        /// Check whether internet is available.  
        /// </summary>  
        public static Task<bool> IsInternetAvailable()
        {
            // Runs on a pool thread so the caller's thread isn't held while the probe waits.
            return Task.Run(() =>
            {
                // Any failure, including the 4-second timeout, reports no connectivity.
                try
                {
                    using (var client = new MyWebClient())
                    using (client.OpenRead("http://clients3.google.com/generate_204"))
                    {
                        return true;
                    }
                }
                catch
                {
                    return false;
                }
            });
        }
    }

}
