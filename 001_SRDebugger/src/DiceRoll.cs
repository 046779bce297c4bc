/*
 * Rolls six-sided dice through Unity's Random.Range, each subclass filling the shared Result,
 * Modifier and Rolls in its constructor. Variants give the sum of several dice plus a modifier,
 * the best or worst two of three, a two-digit d66, a halved die, or a fixed value.
 */
using UnityEngine;
using System.Collections.Generic;

public class DiceRollBasic {
    public int Result { get; protected set; }
    public int Modifier { get; protected set; }
    public List<int> Rolls { get; protected set; }
}

public class DiceRollBoonBane : DiceRollBasic {

    public DiceRollBoonBane(bool isBoon, int modifier = 0) {
        Result = modifier;
        Modifier = modifier;
        Rolls = new List<int>(3);
        List<int> rollResults;
        for (int i = 0; i < 3; i++) {
            // Integer Random.Range excludes its upper bound, so each die is 1 to 6.
            int res = Random.Range(1, 7);
            Rolls.Add(res);
        }
        rollResults = new List<int>(Rolls);
        // Ascending sort, reversed for a boon, puts the two highest dice first for a boon and the
        // two lowest for a bane; boon 2,5,4 becomes 5,4,2 and adds 9.
        rollResults.Sort();
        if (isBoon) {
            rollResults.Reverse();
        }
        Rolls = rollResults;
        Result += Rolls[0] + Rolls[1];
    }
}

public class DiceRollDSix : DiceRollBasic {

    public DiceRollDSix(int number, int modifier = 0) {
        Result = modifier;
        Modifier = modifier;
        Rolls = new List<int>(number);
        for (int i = 0; i < number; i++) {
            int res = Random.Range(1, 7);
            Rolls.Add(res);
            Result += res;
        }
    }

}

public class DiceRollDSixtySix : DiceRollBasic {

    public DiceRollDSixtySix() {
        Rolls = new List<int>(2);
        int res1 = Random.Range(1, 7);
        Rolls.Add(res1);
        int res2 = Random.Range(1, 7);
        Rolls.Add(res2);
        // The first die is the tens digit, so 3 then 5 give 35.
        Result = (res1 * 10) + res2;
    }

}

public class DiceRollDThree : DiceRollBasic {

    public DiceRollDThree() {
        Rolls = new List<int>(1);
        int rollRes = Random.Range(1, 7);
        Rolls.Add(rollRes);
        // Halving and rounding up maps 1–2 to 1, 3–4 to 2 and 5–6 to 3.
        Result = Mathf.CeilToInt(rollRes * .5f);
    }

}

public class DiceRollFake : DiceRollBasic {
    public DiceRollFake(int value) {
        Result = value;
        Rolls = new List<int>(new int[] { value });
    }
}
