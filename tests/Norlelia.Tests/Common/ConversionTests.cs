/*
 * Tests two helpers from Norlelia.Common. ValueAsType converts parseable strings, empty strings,
 * nulls and enum names, and throws on objects it cannot convert. Password validation accepts both
 * the previous AuthUtilities hash format and BCrypt hashes.
 */
namespace Norlelia.Tests.Common
{
	using System;
	using Norlelia.Common;
	using Xunit;

	public class ConversionTests
	{
		[Fact]
		public void ValueAsTypeConvertsStringsAndNulls() {
			var id = Guid.NewGuid();
			Assert.Equal(id, id.ToString().ValueAsType<Guid>());
			Assert.Equal(Guid.Empty, string.Empty.ValueAsType<Guid>());
			Assert.Equal(0, ((object)null).ValueAsType<int>());
			// Enum names match regardless of case, so the lower-case "friday" gives
			// DayOfWeek.Friday.
			Assert.Equal(DayOfWeek.Friday, "friday".ValueAsType<DayOfWeek>());
			Assert.Throws<InvalidCastException>(() => new object().ValueAsType(typeof(Guid)));
		}

		[Fact]
		public void PasswordValidatesAgainstBothHashFormats() {
			// The previous hash format is the one AuthUtilities.GetPasswordHash produces, and
			// validation against it is case-sensitive.
			string previous = AuthUtilities.GetPasswordHash("Supervisor");
			Assert.True(PasswordCryptoProvider.GetIsPasswordHashInPreviousVersionFormat(previous));
			Assert.True(PasswordCryptoProvider.Validate("Supervisor", previous));
			Assert.False(PasswordCryptoProvider.Validate("supervisor", previous));
			string bcrypt = BCrypt.Net.BCrypt.HashPassword("Supervisor");
			Assert.False(PasswordCryptoProvider.GetIsPasswordHashInPreviousVersionFormat(bcrypt));
			Assert.True(PasswordCryptoProvider.Validate("Supervisor", bcrypt));
			Assert.False(PasswordCryptoProvider.Validate("Supervisor", "not a hash"));
		}
	}
}
