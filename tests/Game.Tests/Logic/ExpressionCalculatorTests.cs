/*
 * Checks ExpressionInterpreter's arithmetic (operator precedence, the direction of grouping, and
 * three kinds of bracket) and its exceptions on an unclosed bracket or empty input. It also reads
 * a promotion's trigger condition from JSON through TriggerConditionConverter, prints the tree it
 * built and evaluates it against users.
 */
using System;
using Newtonsoft.Json;
using ZenleRix.ExpressionCalculator;
using Xunit;

namespace Game.Tests.Logic
{
	public class ExpressionCalculatorTests
	{
		private readonly ExpressionInterpreter<IInterpretationData> interpreter = new ExpressionInterpreter<IInterpretationData>();

		/// <summary>
		/// 8-3-2 gives 3, not 7, so subtraction groups to the left; 2^3^2 is 2^9 = 512, not 64, so
		/// powers group to the right.
		/// </summary>
		[Theory]
		[InlineData("2+3*4", 14f)]
		[InlineData("(2+3)*4", 20f)]
		[InlineData("8-3-2", 3f)]
		[InlineData("2^3^2", 512f)]
		[InlineData("[1+1]*{6/3}", 4f)]
		public void PrecedenceAssociativityAndBracketsFollowTheRules(string input, float expected)
		{
			Assert.Equal(expected, interpreter.Calculate(input), 3);
		}

		[Fact]
		public void AnUnclosedBracketFails()
		{
			Assert.Throws<Exception>(() => interpreter.Calculate("(2+3"));
		}

		[Fact]
		public void EmptyInputIsRefused()
		{
			Assert.Throws<ArgumentException>(() => interpreter.Calculate(string.Empty));
		}

		[Fact]
		public void APromotionsTriggerConditionBindsComparisonsThenAndThenOrAndIsCheckedAgainstTheUser()
		{
			// A promotion as GetPromotionsListRequest reads it.
			PromotionData promotion = JsonConvert.DeserializeObject<PromotionData>(
				"{\"triggerCondition\": \"Gold < 3 || Level >= 5 && Wins > 10\"}", new TriggerConditionConverter());

			// The comparisons group first, then && binds tighter than ||.
			Assert.Equal("((Gold LesserThan 3) Or ((Level GreaterThanOrEqual 5) And (Wins GreaterThan 10)))", promotion.triggerCondition.ToString());
			Assert.True(promotion.CheckContextPromotionAvailability(promotion.triggerCondition, new User { Level = 5, Wins = 11, Gold = 100 }));
			Assert.True(promotion.CheckContextPromotionAvailability(promotion.triggerCondition, new User { Level = 1, Wins = 0, Gold = 2 }));
			// Wins 10 fails "> 10", so the And fails, and Gold 100 fails "< 3".
			Assert.False(promotion.CheckContextPromotionAvailability(promotion.triggerCondition, new User { Level = 5, Wins = 10, Gold = 100 }));
		}
	}
}
