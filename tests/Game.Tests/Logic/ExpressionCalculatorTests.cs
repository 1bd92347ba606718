using System;
using ZenleRix.ExpressionCalculator;
using Xunit;

namespace Game.Tests.Logic
{
	public class ExpressionCalculatorTests
	{
		private readonly ExpressionInterpreter<IInterpretationData> interpreter = new ExpressionInterpreter<IInterpretationData>();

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
	}
}
