/*
 * Picks grid cells for new growables column by column, weighting columns with dropChanceCurve. A
 * start column is fixed from minDistanceFromMapStart, optionally moved right to where buildable
 * cells begin, and the curve is sampled once per column from there. Two lazy passes then use those
 * weights, a cumulative pick and a threshold pick, each yielding at most one free cell per chosen
 * column. Nothing is written to the grid.
 */
using System.Collections;
using System.Collections.Generic;
using ZenleRix;
using UnityEngine;
using Core.Enums;

[System.Serializable]
public class GrowableCurvedPattern : GrowablePattern
{
    public AnimationCurve dropChanceCurve;
    public float minDistanceFromMapStart = 30;
    public bool scaleRangeToFirstBuildablePlace = true;


    public override GrowablePatternType PatternType => GrowablePatternType.Curved;

    public override IEnumerable<Vector2Int> FindPatternPositions(List<MapGridElement> elements)
    {
        var startPos = 0;
        // Column of the field closest to a point minDistanceFromMapStart right of the map's
        // left-bottom corner.
        startPos = (int)DestroyableSingleton<MapGrid>.instance.
        FindClosestField(new Vector3(DestroyableSingleton<MapSettings>.instance.mapLeftBot.x + minDistanceFromMapStart, 0,0), 0).x;
        var fields = DestroyableSingleton<MapGrid>.instance.Fields;
        if(scaleRangeToFirstBuildablePlace)
        {
            var found = false;
            while(startPos < fields.Length && found == false)
            {
                for (int j = 0; j < fields[startPos].Length; j++)
                {
                    if(fields[startPos][j].GridFieldType == MapGridFieldType.Empty || fields[startPos][j].GridFieldType == MapGridFieldType.OutOfBuildArea)
                    {
                        found = true;
                        break;
                    }
                }
                // Also runs on the matching column, so startPos ends one past the first column
                // with an Empty or OutOfBuildArea cell.
                startPos++;
            }

            if(startPos + 1 >= fields.Length) yield break;
        }
        var weights = new List<float>(fields.Length - startPos);
        // 10 columns and startPos 4 give fieldsRange 5 and samples at 0, 0.2, 0.4, 0.6, 0.8 for
        // columns 4 to 8.
        float fieldsRange = fields.Length - 1 - startPos;
        float sumWeight = 0;
        for (int x = 0; x < fieldsRange; x++)
        {
            var val = dropChanceCurve.Evaluate(x / fieldsRange);
            sumWeight += val;
            weights.Add(val);
        }

        if(sumWeight == 0) yield break;
       
        var randomVal = UnityEngine.Random.value;

        float currentSumWeight = 0;
        int xPos = startPos;
        int yPos;

        // Each weight divided by sumWeight widens a cumulative interval, and a column is taken
        // when randomVal falls in its interval; weights 1 and 3 put a random 0.3 in the second
        // column's 0.25 to 1 interval.
        foreach (var weight in weights)
        {
            var lastSumWeight = currentSumWeight;
            currentSumWeight += weight / sumWeight;
            if (randomVal.IsBetween(lastSumWeight, currentSumWeight) == false)
            {
                xPos++;
                continue;
            }

            var countOfGrowablesInColumn = 0;

            for (int i = 0; i < fields[xPos].Length; i++)
            {
                if(fields[xPos][i].GridFieldType == MapGridFieldType.Growable)
                {
                    countOfGrowablesInColumn++;
                }
            }

            // A column with two growables ends the whole pass, not just this column.
            if(countOfGrowablesInColumn >= 2)break;
            
            // Starts at a random row and steps through increasing rows, wrapping to 0, so each row
            // is checked once.
            yPos = UnityEngine.Random.Range(0, fields[xPos].Length);
            for (int i = 0; i < fields[xPos].Length; i++)
            {

                if(fields[xPos][yPos].GridFieldType == MapGridFieldType.Empty || 
                fields[xPos][yPos].GridFieldType == MapGridFieldType.OutOfBuildArea)
                {
                    yield return new Vector2Int(xPos, yPos);
                    break;
                }
                yPos++;
                if(yPos >= fields[xPos].Length) yPos = 0;
            }
            xPos++;
        }

        randomVal = UnityEngine.Random.value;
        xPos = startPos;

        // Every column whose raw weight is at least randomVal is a candidate; weights 0.1, 0.5,
        // 0.9 with 0.4 select the second and third.
        foreach (var weight in weights)
        {
            if (randomVal > weight)
            {
                xPos++;
                continue;
            }

            var countOfGrowablesInColumn = 0;
            // Moves right past columns already holding two growables; if none remain, the pass
            // ends.
            do
            {
                countOfGrowablesInColumn = 0;
                for (int i = 0; i < fields[xPos].Length; i++)
                {
                    if(fields[xPos][i].GridFieldType == MapGridFieldType.Growable)
                    {
                        countOfGrowablesInColumn++;
                    }
                }
                if(countOfGrowablesInColumn >= 2)xPos++;
                else break; 
            } while (xPos < fields.Length);
            if(countOfGrowablesInColumn >= 2)break;
            
            yPos = UnityEngine.Random.Range(0, fields[xPos].Length);
            for (int i = 0; i < fields[xPos].Length; i++)
            {

                if(fields[xPos][yPos].GridFieldType == MapGridFieldType.Empty || 
                fields[xPos][yPos].GridFieldType == MapGridFieldType.OutOfBuildArea)
                {
                    yield return new Vector2Int(xPos, yPos);
                    break;
                }
                yPos++;
                if(yPos >= fields[xPos].Length) yPos = 0;
            }
            xPos++;
        }
    }
}
