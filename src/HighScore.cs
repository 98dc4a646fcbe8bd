/*
 * Collects per-player round results, carries wins and total score across rounds by player name,
 * and keeps a top list stored through a static SaveLoadHandler. HighScoreElement turns a Ship's
 * counters into one player's round record. HighScore.Update sorts a round's records, updates the
 * running totals and merges the round into the stored list. DrawStatistics and DrawHighscore then
 * print the results over two board models. The constructor must run before UpdateHighScore,
 * because it creates the static HighScoreStorage.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.IO;
using Microsoft.Xna.Framework.Storage;

namespace ZennoNor
{
    /// <summary>
    /// This is the record type kept in HighScoreStorage's lists.
    /// </summary>
    [Serializable()]
    public struct HighScoreElement
    {
        public string PlayerName;
        public int Score;
        public int FiringAccuracy;
        public WeaponType FavoriteWeapon;
        public int ShipWrecked;
        public int Kills;
        public int Deaths;
        public string FavoriteTarget;
        public string Nemesis;
        public int TotalScore;
        public int TotalWins;
        public float RespawnTimer;
        public bool Eliminated;

        /// <summary>
        /// A null ship gives neutral statistics. TotalScore starts equal to score and TotalWins at
        /// zero; HighScore.Update later replaces both on its own copy.
        /// </summary>
        public HighScoreElement(string playerName, int score, Ship s, string favoriteTarget, string nemesis)
        {
            PlayerName = playerName;
            Score = score;
            TotalScore = score;
            TotalWins = 0;
            if (s != null)
            {
                // Accuracy is floored to a whole percent, e.g. 7 hits of 9 shots gives 77.7 and
                // then 77. A ship that never fired counts as 100.
                if (s.ShotsFired > 0)
                    FiringAccuracy = (int)Math.Floor((float)s.ShotsHit / (float)s.ShotsFired * 100);
                else
                    FiringAccuracy = 100;
                FavoriteWeapon = s.weapon.FavoriteWeapon();
                ShipWrecked = s.ShipWrecked;
                Deaths = s.Deaths;
                Kills = s.Kills;
                FavoriteTarget = favoriteTarget;
                Nemesis = nemesis;
                RespawnTimer = s.RespawnTimer;
                // A player is eliminated when marked Dead, or when carrying any kraken mark with
                // under 5 seconds on the respawn timer.
                if ((s.KrackenMark != KrackenState.NONE && RespawnTimer < 5f) || s.KrackenMark==KrackenState.Dead)
                    Eliminated = true;
                else
                    Eliminated = false;
                
            }
            else
            {
                FavoriteWeapon = WeaponType.Basic;
                FiringAccuracy = 100;
                ShipWrecked = 0;
                Deaths = 0;
                Kills = 0;
                FavoriteTarget = "";
                Nemesis = "";
                RespawnTimer = 0;
                Eliminated = false;
            }
        }
    }
    public class HighScore
    {
        Microsoft.Xna.Framework.Graphics.Model HighScoreMapModel;
        Matrix[] HighScoreMapTransforms;
        Microsoft.Xna.Framework.Graphics.Model ScoreAndStatisticsMapModel;
        Matrix[] ScoreAndStatisticsMapTransforms;
        int Round;

        /// <summary>
        /// Keys are negated so the ascending SortedList lists the highest score first.
        /// </summary>
        SortedList<int, HighScoreElement> Scores;
        /// <summary>
        /// Keyed by player name. Player names must be unique within a round, because SortedList.Add
        /// throws on a duplicate key.
        /// </summary>
        SortedList<string, Accumulate> AccumulatedStatistics;

        public struct Accumulate
        {
            public int Wins;
            public int Score;
            public Accumulate(int wins, int score)
            {
                Wins = wins;
                Score = score;
            }
        }

        PrintRelative PX;
        PrintRelative smallPX;
        public static SaveLoadHandler<HighScoreElement> HighScoreStorage;
        


        /// <summary>
        /// Builds the path under the title location and returns null on any failure instead of
        /// throwing, so callers must check for null.
        /// </summary>
        static FileStream OpenGameTitleFile(string filename, FileMode mode, FileAccess access)
        {
            // Makes a complete filename double safe
            string totalpath = Path.Combine(StorageContainer.TitleLocation, filename);
            FileStream F = null;
            try
            {
                F = File.Open(totalpath, mode, access);
            }
            catch
            {
                F = null;
            }
            return F;
        }

        /// <summary>
        /// Loads both board models once and replaces the static HighScoreStorage, so stored data
        /// starts over with each new HighScore.
        /// </summary>
        public HighScore(ContentManager Content, PrintRelative PX, PrintRelative smallPX )
        {
            //hard coded names of the high score maps
            HighScoreMapModel = Content.Load<Microsoft.Xna.Framework.Graphics.Model>("Models\\HighScore");
            HighScoreMapTransforms = new Matrix[HighScoreMapModel.Bones.Count];
            HighScoreMapModel.CopyAbsoluteBoneTransformsTo(HighScoreMapTransforms);

            ScoreAndStatisticsMapModel = Content.Load<Microsoft.Xna.Framework.Graphics.Model>("Models\\StatisticsMap");
            ScoreAndStatisticsMapTransforms = new Matrix[ScoreAndStatisticsMapModel.Bones.Count];
            ScoreAndStatisticsMapModel.CopyAbsoluteBoneTransformsTo(ScoreAndStatisticsMapTransforms);

            this.PX = PX;
            this.smallPX = smallPX;

            //to save room foe later statistic player on multiple rounds
            AccumulatedStatistics = new SortedList<string, Accumulate>();

            //name and filename for the saveing system on the computer or Xbox
            HighScoreStorage = new SaveLoadHandler<HighScoreElement>("Tiny Pirates HighScore", @"HighScore.sav");
        }

        /// <summary>
        /// Merges the last round's entries (InData) with the stored list (Data) and keeps the best
        /// in descending order.
        /// </summary>
        public static void UpdateHighScore()
        {
            SortedList<int, HighScoreElement> SList = new SortedList<int, HighScoreElement>();
            int ctr = 0;
            foreach (HighScoreElement HS in HighScoreStorage.InData)
            {
                // Score * 100 + ctr separates tied scores, and the later entry gets the larger
                // key, so it ranks higher.
                SList.Add(HS.Score * 100 + ctr, HS);
                ++ctr;
            }
            foreach (HighScoreElement HS in HighScoreStorage.Data)
            {
                SList.Add(HS.Score * 100 + ctr, HS);
                ++ctr;
            }
            HighScoreStorage.Data = new List<HighScoreElement>();
            // The loop walks from the highest key down to index i. With 14 entries, i = 4 and j
            // runs from 13 to 4, keeping ten. With 5 entries, i = 0 and all are kept.
            for (int i = (int)MathHelper.Clamp(SList.Count - 10f, 0f, 10f), j = SList.Count - 1; j >= i; --j)
                HighScoreStorage.Data.Add(SList.Values[j]);
        }

        //The 'objects' are updated data collected at the end of every round.
        public void Update(List<HighScoreElement> PlayerScores, int round )
        {
            //two local lists
            Round = round;
            // A tie goes to the later player, e.g. 80 at ctr 0 gives key -8000 and 80 at ctr 1
            // gives -8001, which sorts first.
            Scores = new SortedList<int, HighScoreElement>();
            int ctr = 0;
            foreach (HighScoreElement HS in PlayerScores)
            {
                Scores.Add(-(HS.Score * 100 + ctr), HS);
                ++ctr;
            }
            SortedList<int, HighScoreElement> SList = new SortedList<int, HighScoreElement>();
            SortedList<string, Accumulate> CountedStatistics = new SortedList<string, Accumulate>();
            // n is the rank after sorting, so n == 0 is the round's top scorer.
            for (int round_player_number = Scores.Count, n = 0; n < round_player_number; n++)
            {
                HighScoreElement score = Scores.Values[n];
                if (AccumulatedStatistics.ContainsKey(score.PlayerName))
                {
                    Accumulate accumulate = AccumulatedStatistics[score.PlayerName];
                    //update numbers of wins every time a player wins the round
                    int wins = accumulate.Wins;
                    // A round counts as won only when more than one player took part.
                    if (n == 0 && round_player_number > 1 )    // there is only one winner that are the first in the list, because the it has been sorted previously
                        ++wins;
                    //update score 
                    int totalScore = accumulate.Score + score.Score;
                    CountedStatistics.Add(score.PlayerName, new Accumulate(wins, totalScore));
                    // score is a copy of the struct, so the new totals reach SList and the table
                    // but not the caller's PlayerScores list.
                    score.TotalWins = wins;
                    score.TotalScore = totalScore;
                }
                else if (n == 0 && round_player_number > 1)
                {
                    CountedStatistics.Add(score.PlayerName, new Accumulate(1, score.Score));
                    score.TotalScore = score.Score;
                    score.TotalWins = 1;
                }
                else
                {
                    CountedStatistics.Add(score.PlayerName, new Accumulate(0, score.Score));
                    score.TotalScore = score.Score;
                    score.TotalWins = 0;
                }
                // Rekeys with the rank n, so the new list keeps the same order; this keeps the key
                // unique even if two records share a score.
                SList.Add(-(score.Score * 100 + n), score);
            }
            Scores = SList;                                     //incresing the total score of the player
            // Replaces the old totals with only this round's players, so a player missing from a
            // round loses their accumulated wins and score.
            AccumulatedStatistics = CountedStatistics;
            //saveing the scores until the round is end 
            HighScoreStorage.InData = PlayerScores;
            //select the best best scores for the high score list 
            UpdateHighScore();
            // UpdateHighScore has already merged this round into Data. The first call then runs
            // LoadSaveData and later calls run SaveData.
            if (!HighScoreStorage.LoadPerformed)
                HighScoreStorage.LoadSaveData();
            else HighScoreStorage.SaveData();
        }

        //draw the score list for the round
        public void DrawStatistics(Vector3 CameraPosition, Vector3 CameraDirection, float AspectRatio)
        {
            // The board model is drawn first so the text rows print on top of it.
            GameObject.DrawLambert(
                ScoreAndStatisticsMapModel,
                ScoreAndStatisticsMapTransforms,
                new Vector3(3.41f, 3.89f, -.05f),
                new Vector3((float)Math.PI / 2, 0.7f, 0),
                3.2f, 1f, CameraPosition, CameraDirection, AspectRatio);

            int ctr = 1;
            // Shows Round - 1, one less than the value last passed to Update.
            string round_str = String.Format("" + (Round - 1)); 
            smallPX.Draw(new Vector2(0.19f, -0.725f), round_str, true, Color.DarkRed);
            // Scores stays null until the first Update, so before that only the board and the
            // round number appear.
            if (Scores != null)
                foreach (HighScoreElement HS in Scores.Values)
                {
                    string str = String.Format("" + HS.PlayerName);
                    // Rows step down 0.09 from -0.45; the first row is at -0.36 and the second at
                    // -0.27.
                    smallPX.Draw(new Vector2(-0.47f, ctr * 0.09f - 0.45f), str, true, new Color(new Vector3(0.25f, 0.25f, 0.25f)));
                    str = String.Format("" + HS.Score);
                    smallPX.Draw(new Vector2(-0.17f, ctr * 0.09f - 0.45f), str, true, new Color(new Vector3(0.25f, 0.25f, 0.25f)));
                    str = String.Format("" + HS.FiringAccuracy + "%");
                    smallPX.Draw(new Vector2(-0.01f, ctr * 0.09f - 0.45f), str, true, new Color(new Vector3(0.25f, 0.25f, 0.25f)));
                    str = String.Format("" + HS.FavoriteWeapon );
                    smallPX.Draw(new Vector2(0.175f, ctr * 0.09f - 0.45f), str, true, new Color(new Vector3(0.25f, 0.25f, 0.25f)));
                    str = String.Format("" + HS.Kills + "/" + HS.Deaths);
                    smallPX.Draw(new Vector2(0.39f, ctr * 0.09f - 0.45f), str, true, new Color(new Vector3(0.25f, 0.25f, 0.25f)));

                    str = String.Format("" + HS.TotalScore);
                    smallPX.Draw(new Vector2(0.54f, ctr * 0.09f - 0.45f), str, true, new Color(new Vector3(0.25f, 0.25f, 0.25f)));
                    str = String.Format("" + HS.TotalWins);
                    smallPX.Draw(new Vector2(0.68f, ctr * 0.09f - 0.45f), str, true, new Color(new Vector3(0.25f, 0.25f, 0.25f)));
                    
                    ++ctr;
                }
        }

        //draw the highscore list from locals data
        public void DrawHighscore(Vector3 CameraPosition, Vector3 CameraDirection, float AspectRatio)
        {
            GameObject.DrawLambert(
                HighScoreMapModel,
                HighScoreMapTransforms,
                new Vector3(3.37f, 3.85f, -.05f),
                new Vector3((float)Math.PI / 2, 0.7f, 0),
                3.2f, 1f, CameraPosition, CameraDirection, AspectRatio);

            int ctr = 1;
            if (HighScoreStorage.Data != null)
                foreach (HighScoreElement HS in HighScoreStorage.Data)
                {
                    // Ranks start at 1 and rows sit at ctr * 0.105 - 0.55, so the first line is at
                    // -0.445.
                    string str = String.Format("" + ctr + ". " + HS.PlayerName + " " + HS.Score);
                    if (ctr < 10)
                        PX.Draw(new Vector2(0.02f, ctr * 0.105f - 0.55f), str, true, new Color(new Vector3(0.25f, 0.25f, 0.25f)));
                    else
                       PX.Draw(new Vector2(0.02f, ctr * 0.105f - 0.55f), str, true, new Color(new Vector3(0.25f, 0.25f, 0.25f)));
                    ++ctr;
                }
        }
    }
}
