/*
 * Holds one rolled set of reward elements and grants all of them to the player at once.
 */
using UnityEngine;
using System.Linq;

public class ConcreteReward {
  public ConcreteReward(RewardElement[] _elements) {
    elements = _elements;
  }

  public RewardElement[] elements {
    get; private set;
  }

  public bool Consume() {
    if(elements == null || elements.Length <= 0) {
      return false;
    }

    bool consumed = true;
    // The &= keeps the loop going after a failure, so every element is granted and the result is
    // true only if each one succeeded.
    for(int i = 0; i < elements.Length; i++) {
      consumed &= elements[i].Consume();
    }
    return consumed;
  }

  public override string ToString() {
    return string.Join(", ", elements.Select(x => x.ToString()).ToArray());
  }
}
