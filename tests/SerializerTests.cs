/*
 * Round-trips a SaveGame, with its pawns and a nested shield, through the Serializer's byte form,
 * and checks that bytes it cannot read load as null.
 */
using System.Collections.Generic;
using Xunit;

namespace Rhombus.Tests
{
    public class SerializerTests
    {
        [Fact]
        public void SaveGameSurvivesTheRoundTripAndUnreadableDataGivesNull()
        {
            var save = new SaveGame("m1", "Bob_m1", new List<savePawn> { new savePawn("white", "A5", "(450.0, -50.0, 0.0)", false) }, "black", 1, 0, 0);
            save.whiteShield = new PlayerShield { Shield = 2 };

            SaveGame loaded = Serializer.Load<SaveGame>(Serializer.Save(save));

            Assert.Equal("A5", loaded.pawns[0].tile);
            Assert.Equal("black", loaded.onturn);
            Assert.Equal(2, loaded.whiteShield.Shield);
            // Three arbitrary bytes load as null, so callers must check the result.
            Assert.Null(Serializer.Load<SaveGame>(new byte[] { 1, 2, 3 }));
        }
    }
}
