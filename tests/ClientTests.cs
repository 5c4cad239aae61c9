/*
 * Tests WWClientListClass on its own and against the running service. An Add whose endpoint does
 * not answer returns false, puts the key first in the error and stores nothing. Keys added on one
 * host share a single client, and a repeated key is refused.
 */
using WWClient;
using Xunit;

namespace WWTests
{
    public class ClientListTests
    {
        [Fact]
        public void Add_RefusesAnEndpointThatNothingAnswers()
        {
            WWClientListClass clients = new WWClientListClass();
            string error = "";
            // The test relies on nothing listening on 6998, so Add has no endpoint to reach.
            Assert.False(clients.Add("POS1", "http://127.0.0.1:6998/", ref error));
            Assert.StartsWith("POS1 : ", error);
            Assert.Null(clients.Get("POS1"));
        }
    }

    [Collection("service")]
    public class ClientListServiceTests
    {
        [Fact]
        public void JournalKeysOnOneHost_ShareOneClient_AndAKeyIsAddedOnce()
        {
            WWClientListClass clients = new WWClientListClass();
            string error = "";
            Assert.True(clients.Add("POS1", "http://127.0.0.1:6127/", ref error));
            Assert.True(clients.Add("POS2", "http://127.0.0.1:6127/WWService/", ref error));
            // The two URLs differ in path, yet Get must return the very same client object.
            Assert.Same(clients.Get("POS1"), clients.Get("POS2"));

            Assert.False(clients.Add("POS1", "http://127.0.0.1:6127/", ref error));
            Assert.Equal("POS1 is already exist", error);
        }
    }
}
