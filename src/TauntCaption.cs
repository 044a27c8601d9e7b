/*
 * Picks one progress message and shows it with a scale animation. Show computes the text and
 * activates the object only if there is text. Update grows it from a stretched, zero-height scale
 * to the scale saved in Awake, and Hide runs the same curve backwards before deactivating.
 * GetMessage checks its rules in a fixed order and returns the first match. Uncleared levels can
 * get a boss, end-of-floor, boss-countdown or hint message; any level can then get a treasure,
 * floor-star, total-star or tilt-calibration message; otherwise the result is empty.
 */
using UnityEngine;

public class TauntCaption : MonoBehaviour
{
    public float _fadeInTime;
    public TextMesh _text;
    public float _enlargedXScale;
    public string[] _adjectives;

    private float _timer = 0;
    private Vector3 _scale;
    private bool _fadeOut = false;

    void Awake()
    {
        _scale = this.transform.localScale;
        // Starting at zero scale keeps the caption invisible until Update animates it.
        this.transform.localScale = Vector3.zero;
    }

    public void Show()
    {
        _fadeOut = false;
        _timer = 0;

        string messageToShow = GetMessage();
        _text.text = messageToShow;
        // An empty message leaves the object inactive, so nothing is shown.
        this.gameObject.SetActiveRecursively(!string.IsNullOrEmpty(messageToShow));
    }

    string GetMessage()
    {
        int currentLevel = LevelUpdater.currentLevel;
        bool levelCleared = SaveSystem.getLevelIsCleared(LevelUpdater._currentLevelCollectionKey, currentLevel);
        if(!levelCleared)
        {
            int numLevelsInFloor = LevelSelectMenu.numberOfLevelsInCurrentFloor();

            //Each 15:th level is the boss level.
            if (currentLevel % 15 == 14)
            {
                return "Dr. Bubblegum must pay!";                       
            }

            //Close to next floor
            if (currentLevel > numLevelsInFloor - 5)
            {
                int stuffLeft = numLevelsInFloor - currentLevel;
                string plural = "s";
                if (stuffLeft == 1) plural = string.Empty;

                return "Only " + stuffLeft + " level" + plural + " left until next floor!";
            }

            const int minLevelCountdown = 10; 
            // Remainders 10 to 13 count down to the boss: level 11 gives 3 levels, and level 13
            // gives "1 level".
            if (currentLevel % 15 >= minLevelCountdown)
            {
                int levelsBeforeBossLevel = 14 - currentLevel % 15;
                string plural = "s";
                if (levelsBeforeBossLevel == 1) plural = string.Empty;
                return "The Doctor will see you in " + levelsBeforeBossLevel + " level" + plural + "!";
            }

            const int minBossLevelCountUp = 5;
            // Remainders 6 to 9 count toward the point where the boss countdown starts: level 7
            // gives 10 - 7 = 3. The adjective index mixes the floor number and the block of 15.
            // For example, floor 1.5 at level 22 gives 3 + 1 = 4, taken modulo the number of
            // adjectives.
            if (currentLevel % 15 > minBossLevelCountUp)
            {
                int levelsToBeBossLevel = minLevelCountdown - currentLevel % 15;

                float floorNum = LevelCollectionManager.Instance.GetFloorNumber(LevelUpdater._currentLevelCollectionKey);
                int pseudoRandomNum = (int)(floorNum * 2) + currentLevel / 15;
                string adjective = _adjectives[pseudoRandomNum % _adjectives.Length];
                string plural = "s";
                if (levelsToBeBossLevel == 1) plural = string.Empty;
                return "Something " + adjective + " awaits in " + levelsToBeBossLevel + " level" + plural + "!";
            }
        }
        
        //Too close to next skip level amount
        const int treasuresToShowSkip = 30;
        // Max with 0 leaves the value at 30, so the message needs more than 30 treasures past the
        // last multiple of SKIP_COST; treasuresLeft is SKIP_COST minus that remainder.
        int minTreasuresTotalToDrawAttention = Mathf.Max(treasuresToShowSkip, 0);
        int currentTreasures = PreviewLabs.PlayerPrefs.GetInt("treasures", 0);
        if (currentTreasures % SkipButton.SKIP_COST > minTreasuresTotalToDrawAttention)
        {
            int treasuresLeft = SkipButton.SKIP_COST - currentTreasures % SkipButton.SKIP_COST;
            string plural = "s";
            if (treasuresLeft == 1) plural = string.Empty;
            return "Only " + treasuresLeft + " more treasure" + plural + " until next skip amount!";

        }

        //Stars remaining on this floor
        int maxMedalsInCollection;
        int currentMedalsCollected = LevelCollectionManager.Instance.GetMedalsInCollection(LevelUpdater._currentLevelCollectionKey, out maxMedalsInCollection);

        const int medalLimit = 15;
        // Applies when within 15 stars of the floor's maximum but not complete. For example, a
        // maximum of 45 with 35 collected gives 10 left, while 30 collected does not qualify. When
        // one star is left, the extra "s" turns "remain" into "remains".
        if (currentMedalsCollected > maxMedalsInCollection - medalLimit && currentMedalsCollected != maxMedalsInCollection)
        {
            int medalsLeft = maxMedalsInCollection - currentMedalsCollected;
            string plural = "s";
            string singular = string.Empty;
            if (medalsLeft == 1) 
            {
                plural = string.Empty;
                singular = "s";
            }
            return "Only " + medalsLeft + " star" + plural + " remain" + singular + " on this floor!";
        }

        const int starModulator = 100;
        const int starThreshold = starModulator - 20;
        int totalStarsCollected = LevelCollectionManager.Instance.GetTotalNumberOfCollectedStars();
        int stars = totalStarsCollected / starModulator;
        // Applies when the total is more than 80 past a multiple of 100. For example, 187 gives
        // stars 1, next 200 and 13 left, while 180 does not qualify.
        if (totalStarsCollected % starModulator > starThreshold)
        {
            int nextLevel = (stars + 1) * starModulator;
            int medalsLeft = starModulator - totalStarsCollected % starModulator;
            string plural = "s";
            string singular = string.Empty;
            if (medalsLeft == 1) 
            {
                plural = string.Empty;
                singular = "s";
            }
            return "Only " + medalsLeft + " star" + plural + " remain" + singular + " to an even " + nextLevel + "!";
        }

        // Reached only when no other rule matched.
        if(GravityTumbler.IsUsingTilt && LevelUpdater._useAutoCalibration)
        {
            return "Calibrating tilt. . .";
        }

        return string.Empty;
    }

    public void Hide()
    {
        // With no text there is nothing to fade, so the object is switched off at once.
        if(string.IsNullOrEmpty(_text.text))
        {
            this.gameObject.SetActiveRecursively(false);
            return;
        }

        _fadeOut = true;
        _timer = 0;
    }

    void Update()
    {
        _timer += RealTime.deltaTime;
        if(!_fadeOut)
        {
            if(_timer < _fadeInTime)
            {
                // val runs from 0 to 1 over _fadeInTime. x shrinks from _scale.x + _enlargedXScale
                // to _scale.x, y grows from 0 to _scale.y, and z stays 1. For example, scale
                // (1,1,1) with _enlargedXScale 2 is (2, 0.5, 1) halfway.
                float val = _timer / _fadeInTime;
                transform.localScale = (Vector3.right * ((1f - val) * _enlargedXScale + _scale.x)) 
                                        + (Vector3.up * (_scale.y * val))
                                        + Vector3.forward;
            }
            else
            {
                transform.localScale = _scale;
            }
        }
        else
        {
            // outVal falls from 1 to 0, retracing the fade-in curve backwards. At 0 the object is
            // switched off.
            float outVal = Mathf.Clamp01(1f - _timer / _fadeInTime);
            if(outVal <= 0f)
            {
                this.gameObject.SetActiveRecursively(false);
            }
            else
            {
                transform.localScale = (Vector3.right * ((1f - outVal) * _enlargedXScale + _scale.x)) 
                                        + (Vector3.up * (_scale.y * outVal))
                                        + Vector3.forward;
            }
        }
    }
}
