using UnityEngine;

namespace PrivaNia
{
    /// <summary>
    /// Holds one percentage per expression, with the array index equal to the expression's enum
    /// value.
    /// </summary>
    [System.Serializable]
    public class ExpressionsProbabilities
    {
        [System.Serializable]
        private class ExpressionProbabilityPair
        {
            public CharacterExpression expression;

            [Range(0f, 100f)]
            public float probabilityPercentage;
        }

        [SerializeField]
        private ExpressionProbabilityPair[] probabilities = null;

        // Constructor
        public ExpressionsProbabilities()
        {
            // This was done because, when instantiating this object using JsonUtility (a static method) the [SerializeField]
            // arrays are instantiated even trough the class DOESN'T derive from MonoBehaviour
            // and the constructor is NOT called.

            // Initializes the array with the probabilities evenly distributed.
            float evenProbability = 100f / (int)CharacterExpression.COUNT;

            // One entry per expression, the same count MakeValid enforces; each starts at
            // 100/6, about 16.67.
            probabilities = new ExpressionProbabilityPair[(int)CharacterExpression.COUNT];
            for (int i = 0; i < probabilities.Length; i++) 
                probabilities[i] = new ExpressionProbabilityPair(){
                    expression = (CharacterExpression)i,
                    probabilityPercentage = evenProbability
                };
        }

        /// <summary>
        /// Reorders entries to match their index, caps the running total at 100, then pushes any
        /// shortfall into entry 0. For example 50, 60, 0... gives 50, 50, 0...
        /// </summary>
        public void MakeValid()
        {
            if (probabilities == null)
            {
                Debug.LogWarning("The array of proabbilities is null.");
                return;
            }

            if (probabilities.Length != (int)CharacterExpression.COUNT)
            {
                Debug.LogWarning("The amount of probabilities isn't the same as the amount of expressions. Fixing...");
                // Slots added by the resize get their index's expression at 0%.
                System.Array.Resize(ref probabilities, (int)CharacterExpression.COUNT);
                for (int i = 0; i < probabilities.Length; i++)
                    if (probabilities[i] == null) probabilities[i] = new ExpressionProbabilityPair { expression = (CharacterExpression)i };
            }

            float probabilitiesAccumulated = 0f;
            for (int i = 0; i < probabilities.Length; i++)
            {
                if (probabilities[i].expression != (CharacterExpression)i)
                {
                    Debug.LogWarning("The expression was set at the incorrect index. Fixing...");
                    // Swaps with the entry that holds expression i, so each percentage stays
                    // attached to its own expression.
                    var matchingPair = System.Array.Find(probabilities, p => p.expression == (CharacterExpression)i);
                    if (matchingPair != null)
                    {
                        var expression = probabilities[i].expression;
                        var percentage = probabilities[i].probabilityPercentage;
                        probabilities[i].probabilityPercentage = matchingPair.probabilityPercentage;
                        matchingPair.expression = expression;
                        matchingPair.probabilityPercentage = percentage;
                    }

                    probabilities[i].expression = (CharacterExpression)i;
                }

                // Once the total reaches 100, every later entry is cut to 0.
                if (probabilitiesAccumulated + probabilities[i].probabilityPercentage > 100)
                {
                    Debug.LogWarning("The accumulated probabilities are higher than 100%. Fixing...");
                    probabilities[i].probabilityPercentage = 100f - probabilitiesAccumulated;
                }

                probabilitiesAccumulated += probabilities[i].probabilityPercentage;
            }

            // Rounding lets small float error pass; for example a total of 99.7 counts as 100.
            if (Mathf.RoundToInt(probabilitiesAccumulated) != 100)
            {
                Debug.LogWarning("The accumulated probabilities are lower than 100%. Fixing...");
                probabilities[0].probabilityPercentage += 100f - probabilitiesAccumulated;
            }
        }

        /// <summary>
        /// gets a random expression based on the probabilities set on this object.
        /// </summary>
        /// <returns>a random character expression following the percentages set.</returns>
        public CharacterExpression GetRandomBasedOnProbabilities()
        {
            CharacterExpression characterExpression = CharacterExpression.COUNT;

            MakeValid();

            // The float overload of Range includes both ends, so a roll of exactly 100 (or one past
            // a total a little short of 100) misses every bucket and keeps the last expression
            // that has a chance.
            var randomNum = UnityEngine.Random.Range(0f, 100f);
            var percentageAccumulator = 0f;

            for (int i = 0; i < probabilities.Length; i++)
            {
                percentageAccumulator += probabilities[i].probabilityPercentage;
                if (probabilities[i].probabilityPercentage > 0f)
                {
                    characterExpression = probabilities[i].expression;
                    if (randomNum < percentageAccumulator)
                        break;
                }
            }

            return characterExpression;
        }
    }
}
