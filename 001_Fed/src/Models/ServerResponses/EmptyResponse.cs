/*
 * Server reply that carries nothing but a boolean success flag.
 */
namespace Fed.Models.ServerResponses
{
    public class EmptyResponse
    {
        public bool Success { get; set; }
    }
}
