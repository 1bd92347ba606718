/*
 * Holds the skip offsets that GetPostFix writes and ProcessPostfix reads through ToSkip.
 * NextSeparator can be read only through ToSkip.
 */
using UnityEngine;

namespace ZenleRix.ExpressionCalculator
{
    class Separator : ExpressionToken
    {
        public int NextSeparator { private get; set; }

        public int LastSeparatorPosition { get; set; }

        public int Level = 1;

        public Separator(string value, IInterpretationData data) : base(value, data)
        {
        }

        public virtual int ToSkip
        {
            get
            {
                return NextSeparator;
            }
        }
    }
}
