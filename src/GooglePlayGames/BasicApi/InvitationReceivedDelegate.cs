/*
 * Declares the handler for a received invitation, with a flag for auto-accepting it.
 */
using GooglePlayGames.BasicApi.Multiplayer;
namespace GooglePlayGames.BasicApi
{
    public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);
}
