/*
 * Fills one leaderboard row from a PlayerScore: its colors depend on whether the row is the
 * current player's, then it sets rank, score, top floor, name and avatar.
 */
using UnityEngine;
using UnityEngine.UI;
using Prinovio;
using TMPro;

public class PlayerScoreListItem : TableViewCell
{
	public TMP_Text rankLabel;
	public Text titleLabel;
	public TMP_Text titleLabelMesh;
	public TMP_Text scoreLabel;
	public TMP_Text topFloorLabel;
	public Image background;
    public RawImage avatarImage;
	public Color oddItemColor = Color.white;
	public Color evenItemColor = Color.white;
	public Color activeItemColor = Color.white;
	public Color inactiveTextColor = Color.white;
    public Color inactiveTopFloorTextColor = Color.white;
	public Color activeTextColor = Color.white;

    public void UpdateView(int player_index, PlayerScore player_score, bool is_current)
	{
        // The current player's row always uses the active color. Other rows alternate, so index 0
        // gets the even color and index 1 the odd one.
        background.color = is_current ? activeItemColor : ((player_index % 2) == 0 ? evenItemColor : oddItemColor);

        Color text_color = is_current ? activeTextColor : inactiveTextColor;
		rankLabel.color = text_color;
		scoreLabel.color = text_color;
        topFloorLabel.color = is_current ? activeTextColor : inactiveTopFloorTextColor;

        // Rank and top floor are zero-based, so rank 0 shows as 1 and top floor 4 shows as "Top
        // floor: 5".
        rankLabel.text = (player_score.rank + 1).ToString();
        scoreLabel.text = (player_score.score).ToString();
		topFloorLabel.text = "Top floor: " + (player_score.topFloor + 1).ToString();
		// Only one name label is active: the TextMeshPro label for ASCII names, the legacy Text
		// label otherwise.
		titleLabel.gameObject.SetActive(!player_score.isAsciiName);
		titleLabelMesh.gameObject.SetActive(player_score.isAsciiName);

		if (player_score.isAsciiName)
		{
			titleLabelMesh.text = player_score.name;
			titleLabelMesh.color = text_color;
        }
        else
        {
			titleLabel.text = player_score.name;
			titleLabel.color = text_color;
		}

        avatarImage.texture = Engine.inst.gameController.GetFacebookAvatarTexture(player_score.id);
    }
}
