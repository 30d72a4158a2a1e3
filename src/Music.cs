/*
 * Asset holding one song's clip, speed, star thresholds, level settings and unlock terms, plus the
 * player's stars and high score. Copy fills a new instance from a template. The STAR and HIGHSCORE
 * setters ignore any value that is not higher, so loading and game results can only raise them.
 */
using UnityEngine;

namespace Evsanor
{
    [CreateAssetMenu(menuName = "Evsanor/Music")]
    public class Music : ScriptableObject
    {
        public string name;
        public AudioClip clip;
        public float baseSpeed = 10;
        protected int getStar;
        protected int highscore;
        public int[] starScore = new int[3];
        public Level[] levels;
        public bool isLock;
        public bool unlockAds;
        public int unlockDiamond;

        public MUSIK onlineMusik;

        [System.Serializable]
        public class Level
        {
            public float multiplier;
            public float chanceLong;
            public float chanceMoving;
            public float chanceDiamond;
            public int nextScore = 30;
        }

        public Music Copy
        {
            set
            {
                name = value.name;
                clip = value.clip;
                baseSpeed = value.baseSpeed;
                getStar = value.getStar;
                highscore = value.highscore;
                // The star thresholds are cloned, but levels stays the same array object as the
                // template's, so editing a level changes it for every copy.
                starScore = (int[])value.starScore.Clone();
                levels = value.levels;
                isLock = value.isLock;
                unlockAds = value.unlockAds;
                unlockDiamond = value.unlockDiamond;
            }
        }

        public int STAR
        {
            get
            {
                return getStar;
            }
            set
            {
                // For example, with 2 stars stored, setting 1 keeps 2 and setting 3 stores 3.
                if(value > getStar)
                {
                    getStar = value;
                }
            }
        }

        public int HIGHSCORE
        {
            get
            {
                return highscore;
            }
            set
            {
                if (value > highscore)
                {
                    highscore = value;
                }
            }
        }
    }
}
