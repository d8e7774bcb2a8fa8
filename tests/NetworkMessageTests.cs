/*
 * Round-trips each network message through a UNet NetworkWriter and NetworkReader and checks that
 * the received copy holds the fields that were set. Transfer does the serialize-then-deserialize
 * step into a fresh instance, so each test only fills a message and compares fields. The cases
 * cover marches with and without a variant, the crupier's two hands, a connection request carrying
 * a large image, and the access reply with its party type.
 */
using System.Collections.Generic;
using PirraGameModel;
using UnityEngine.Networking;
using Xunit;

namespace Game.Tests
{
    // The project's messages, written by one side and read back by the other, as its own parsing gives them.
    public class NetworkMessageTests
    {
        /// <summary>
        /// Serializes into a writer, copies the bytes out with ToArray, and deserializes them into
        /// a new T; the new() constraint lets the test build the empty receiver.
        /// </summary>
        private static T Transfer<T>(MessageBase sent) where T : MessageBase, new()
        {
            NetworkWriter writer = new NetworkWriter();
            sent.Serialize(writer);
            T received = new T();
            received.Deserialize(new NetworkReader(writer.ToArray()));
            return received;
        }

        [Fact]
        public void MarchWithVariantKeepsCardAndVariantIds()
        {
            MarchMessage sent = new MarchMessage();
            sent.CardId = "hearts_7";
            // The variant is set through setVariant, and the received ids come back in the same
            // order.
            sent.setVariant(new List<string> { "clubs_3", "spades_4" });

            MarchMessage received = Transfer<MarchMessage>(sent);

            Assert.Equal("hearts_7", received.CardId);
            Assert.Equal(new List<string> { "clubs_3", "spades_4" }, received.variant);
        }

        [Fact]
        public void MarchWithoutVariantArrivesEmpty()
        {
            MarchMessage sent = new MarchMessage();
            sent.CardId = "diamonds_king";

            // No variant was set, yet the received variant is an empty list rather than null,
            // which Assert.Empty requires.
            MarchMessage received = Transfer<MarchMessage>(sent);

            Assert.Equal("diamonds_king", received.CardId);
            Assert.Empty(received.variant);
        }

        [Fact]
        public void CrupierDistributionKeepsBothHands()
        {
            CrupierDistributionMessage sent = new CrupierDistributionMessage();
            sent.firstPlayerCards = new List<string> { "clubs_2", "diamonds_10", "spades_ace" };
            sent.secondPlayerCards = new List<string> { "hearts_queen" };

            CrupierDistributionMessage received = Transfer<CrupierDistributionMessage>(sent);

            Assert.Equal(new List<string> { "clubs_2", "diamonds_10", "spades_ace" }, received.firstPlayerCards);
            Assert.Equal(new List<string> { "hearts_queen" }, received.secondPlayerCards);
        }

        [Fact]
        public void ConnectionRequestKeepsNameAndImage()
        {
            // The image is larger than 65535 bytes, so a length that does not fit in 16 bits must
            // survive the round trip.
            byte[] image = new byte[70000];
            for (int i = 0; i < image.Length; i++)
            {
                // The byte at i is i*7 truncated to 8 bits, so i=40 gives 280, stored as 24, and
                // the content is not uniform.
                image[i] = (byte)(i * 7);
            }
            ConnectionRequest sent = new ConnectionRequest();
            sent.Name = "Pixel 7";
            sent.Image = image;

            ConnectionRequest received = Transfer<ConnectionRequest>(sent);

            Assert.Equal("Pixel 7", received.Name);
            Assert.Equal(image, received.Image);
        }

        [Fact]
        public void ConnectionAccessKeepsAccessAndPartyType()
        {
            ConnectionAccessMessage sent = new ConnectionAccessMessage();
            sent.Access = true;
            // BIG_PARTY is used rather than the small default, so a value that was never written
            // would show.
            sent.PartyType = GeneralFunctionsAndConstants.BIG_PARTY;

            ConnectionAccessMessage received = Transfer<ConnectionAccessMessage>(sent);

            Assert.True(received.Access);
            Assert.Equal(GeneralFunctionsAndConstants.BIG_PARTY, received.PartyType);
        }
    }
}
