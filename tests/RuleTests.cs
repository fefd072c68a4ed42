/*
 * Tests of the match utilities, invitation display and swipe detection. They check participant
 * lookups by participant id or player id, with an anonymous fallback for unknown ids. They also
 * check that position strings read back the same under any culture, that repeated invitations keep
 * appearing, and that one press and release raises exactly one swipe direction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using Xunit;

namespace Rhombus.Tests
{
    public class UtilTests : GameTest
    {
        [Fact]
        public void TheOpponentAndParticipantNamesAreFoundByParticipantOrPlayerId()
        {
            // Bob started this match, so from his side the opponent is Ann.
            TurnBasedMatch match = BobStarts();
            Participant ann = Util.GetOpponent(match);

            Assert.Equal("Ann", ann.DisplayName);
            Assert.Equal("ann", Util.GetOpponentPlayer(match).id);
            Assert.Equal("Ann", Util.GetParticipantName(match, ann.ParticipantId));
            Assert.Equal("Bob", Util.GetParticipantName(match, "bob"));
            // An id that matches no participant gives "(anonymous)" instead of failing.
            Assert.Equal("(anonymous)", Util.GetParticipantName(match, "nobody"));
            // GetParticipant also accepts a player id and returns the same participant object that
            // GetOpponent found.
            Assert.Same(ann, Util.GetParticipant(match, "ann"));
        }

        [Fact]
        public void Vector3FromStringReadsBackAPositionAsTheSaveHoldsIt()
        {
            var position = new Vector3(450, -50.5f, 0);

            Assert.Equal(position, Util.Vector3FromString(position.ToString()));
            // A device whose culture writes decimal commas reads it the same.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Assert.Equal(position, Util.Vector3FromString(position.ToString()));
        }
    }

    public class InviteControllerTests : GameTest
    {
        [Fact]
        public void InvitationsKeepShowingOnceTheInvitersPictureIsCached()
        {
            Start();
            // Three invitations in a row: after the first, the inviter's picture is already
            // cached, and each invitation must still show before Decline clears it.
            for (int i = 0; i < 3; i++)
            {
                TurnBasedMatch match = BobStarts(accept: false);
                RunUntil(() => Active("Invite_" + match.MatchId) != null);
                Tap("Decline");
            }
        }
    }

    public class SwipeDetectorTests
    {
        [Theory]
        [InlineData(-300, 0, SwipeDetector.SwipeDirection.Left)]
        [InlineData(300, 50, SwipeDetector.SwipeDirection.Right)]
        [InlineData(0, 300, SwipeDetector.SwipeDirection.Up)]
        [InlineData(50, -300, SwipeDetector.SwipeDirection.Down)]
        [InlineData(300, 300, SwipeDetector.SwipeDirection.None)]
        public void APressAndReleaseGivesOneDirection(float x, float y, SwipeDetector.SwipeDirection direction)
        {
            var detector = new SwipeDetector();
            var swipes = new List<SwipeDetector.SwipeDirection>();
            Action<SwipeDetector.SwipeDirection> record = swipes.Add;
            // Swipe is static, so the handler is removed in finally to keep events out of other
            // tests even when an update throws.
            SwipeDetector.Swipe += record;
            try
            {
                Input.SetMouse(new Vector2(500, 500), true, false);
                detector.OnUpdate();
                Input.SetMouse(new Vector2(500 + x, 500 + y), false, true);
                detector.OnUpdate();
            }
            finally
            {
                SwipeDetector.Swipe -= record;
            }

            // The larger axis sets the direction, so 300 right and 50 up is Right. An equal 300 by
            // 300 drag still raises one event, reporting None.
            Assert.Equal(new[] { direction }, swipes);
        }
    }
}
