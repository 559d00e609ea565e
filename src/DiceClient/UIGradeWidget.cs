/*
 * Fills a row of star sprites: the first gradeNum entries of lSpGrade get the full star and the
 * rest get the empty one.
 */
namespace DiceClient
{
    using UnityEngine;

    public class UIGradeWidget : MonoBehaviour
    {
        public UISprite[] lSpGrade;
        public readonly string spNameEmpty = "icon_star_none";
        public readonly string spNameFull = "icon_star";

        public void SetGrade(int gradeNum)
        {
            // With five stars and gradeNum 3, indexes 0 to 2 are full and 3 to 4 are empty; a
            // gradeNum of 0 or less empties all, and a value above the array length fills all.
            for (int i = 0; i < this.lSpGrade.Length; i++)
            {
                if (i >= gradeNum)
                {
                    this.lSpGrade[i].spriteName = this.spNameEmpty;
                }
                else
                {
                    this.lSpGrade[i].spriteName = this.spNameFull;
                }
            }
        }
    }
}
