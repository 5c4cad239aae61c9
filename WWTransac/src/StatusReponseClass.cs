/*
 * A service reply: numeric code, status name and free-text description.
 */
namespace WWTransac
{
    public class StatusReponseClass
    {
        public int StatusCode { get; set; }
        public string Status { get; set; }
        public string Description { get; set; }
    }
}
