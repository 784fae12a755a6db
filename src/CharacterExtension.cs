/*
 * Extension methods on PhotonPlayer that keep per-character values in the player's custom
 * properties. Each key is a prefix joined to the character index without a separator; for example
 * index 2 with stateKey gives "state2". Setters send a one-entry Hashtable through
 * SetCustomProperties and do nothing for a null player. Getters read CustomProperties and return a
 * fixed fallback when the player is null or the key is absent. Each getter casts the stored object
 * straight to its own type, so a key must only ever be written through its matching setter.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public static class CharacterExtension
{
	#region State

	public const string stateKey = "state";

	public static void SetState(this PhotonPlayer player, int characterIndex, CharacterStateType newState)
	{
		if (player == null) {
			return;
		}
		
		// Only this single key is sent, so values stored under other keys are not included in the
		// call.
		player.SetCustomProperties(new Hashtable() { {stateKey + characterIndex.ToString(), newState} });
	}

	public static CharacterStateType GetState(this PhotonPlayer player, int characterIndex)
	{
		if (player == null) {
			return CharacterStateType.NONE;
		}

		object result;
		if (player.CustomProperties.TryGetValue(stateKey + characterIndex.ToString(), out result)) {
			// A direct unboxing cast, so the stored object must be a CharacterStateType, as
			// SetState writes it.
			return (CharacterStateType)result;
		}
		
		return CharacterStateType.NONE;
	}

	#endregion

	#region CharacterId

	public const string idKey = "character_id";

	public static void SetCharacterId(this PhotonPlayer player, int characterIndex, string characterId)
	{
		if (player == null) {
			return;
		}

		player.SetCustomProperties(new Hashtable() { {idKey + characterIndex.ToString(), characterId} });
	}

	public static string GetCharacterId(this PhotonPlayer player, int characterIndex)
	{
		if (player == null) {
			// The same default id is returned for a null player and for a missing key, so callers
			// cannot tell the two apart.
			return "character_000_default";
		}

		object result;
		if (player.CustomProperties.TryGetValue(idKey + characterIndex.ToString(), out result)) {
			return (string)result;
		}
		
		return "character_000_default";
	}

	#endregion

	#region Team

	public const string teamKey = "team";

	public static void SetTeam(this PhotonPlayer player, int characterIndex, CharacterTeamType team)
	{
		if (player == null) {
			return;
		}

		player.SetCustomProperties(new Hashtable() { {teamKey + characterIndex.ToString(), team} });
	}

	public static CharacterTeamType GetTeam(this PhotonPlayer player, int characterIndex)
	{
		if (player == null) {
			return CharacterTeamType.NONE;
		}

		object result;
		if (player.CustomProperties.TryGetValue(teamKey + characterIndex.ToString(), out result)) {
			return (CharacterTeamType)result;
		}
		
		return CharacterTeamType.NONE;
	}

	#endregion
	
	#region Nickname

	public const string nickNameKey = "character_name";

	public static void SetNickname(this PhotonPlayer player, int characterIndex, string characterName)
	{
		if (player == null) {
			return;
		}

		player.SetCustomProperties(new Hashtable() { {nickNameKey + characterIndex.ToString(), characterName} });
	}

	public static string GetNickname(this PhotonPlayer player, int characterIndex)
	{
		if (player == null) {
			// An empty string means either no player or no nickname stored for this index.
			return "";
		}

		object result;
		if (player.CustomProperties.TryGetValue(nickNameKey + characterIndex.ToString(), out result)) {
			return (string)result;
		}
		
		return "";
	}

	#endregion

    #region Flag

    public const string flagKey = "character_flag";

    public static void SetFlag(this PhotonPlayer player, int characterIndex, int flagId)
    {
        if (player == null) {
            return;
        }

        player.SetCustomProperties(new Hashtable() { {flagKey + characterIndex.ToString(), flagId} });
    }

    public static int GetFlag(this PhotonPlayer player, int characterIndex)
    {
        if (player == null) {
            // The 0 fallback looks the same as a flag id that was actually stored as 0.
            return 0;
        }

        object result;
        if (player.CustomProperties.TryGetValue(flagKey + characterIndex.ToString(), out result)) {
            return (int)result;
        }

        return 0;
    }

    #endregion

	#region Level

	public const string levelKey = "character_level";

	public static void SetLevel(this PhotonPlayer player, int characterIndex, int level)
	{
		if (player == null) {
			return;
		}

		player.SetCustomProperties(new Hashtable() { {levelKey + characterIndex.ToString(), level} });
	}
	
	public static int GetLevel(this PhotonPlayer player, int characterIndex)
	{
		if (player == null) {
			// As with flags, a missing level and a stored level of 0 both read as 0.
			return 0;
		}

		object result;
		if (player.CustomProperties.TryGetValue(levelKey + characterIndex.ToString(), out result)) {
			return (int)result;
		}
		
		return 0;
	}

	#endregion
}
