/*
 * Plain data for one terminal port: port number, description, terminal, state and info text.
 */
namespace WWTransac
{
    public class TerminalInfoClass
    {
        public int Port { get; set; }
        public string Description { get; set; }
        public string Terminal { get; set; }
        public string State { get; set; }
        public string Info { get; set; }
    }
}
