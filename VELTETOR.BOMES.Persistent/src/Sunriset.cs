namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Times of sunrise and sunset and the length of the day for a place, computed from the position
/// of the sun (mean orbital elements of the Earth, accurate to about a minute for present dates).
/// Times are in hours of UTC; longitudes east and latitudes north are positive, in degrees.
/// </summary>
internal static class Sunriset
{
	private const double RadiansPerDegree = Math.PI / 180.0;
	private const double DegreesPerRadian = 180.0 / Math.PI;

	/// <summary>
	/// Apparent radius of the sun in degrees at one astronomical unit.
	/// </summary>
	private const double SunRadius = 0.2666;

	/// <summary>
	/// Length of the day in hours: the time the sun's centre (or upper limb) is above the given
	/// altitude. 0 when the sun stays below it, 24 when it stays above.
	/// </summary>
	public static double DayLen(int year, int month, int day, double longitude, double latitude, double altitude, bool upperLimb)
	{
		double d = DaysSince2000Jan0(year, month, day) + 0.5 - longitude / 360.0;
		double obliquity = 23.4393 - 3.563E-7 * d;
		SunPosition(d, out double sunLongitude, out double sunDistance);

		double sinDeclination = Sind(obliquity) * Sind(sunLongitude);
		double cosDeclination = Math.Sqrt(1.0 - sinDeclination * sinDeclination);
		if (upperLimb)
		{
			altitude -= SunRadius / sunDistance;
		}

		double cost = (Sind(altitude) - Sind(latitude) * sinDeclination) / (Cosd(latitude) * cosDeclination);
		if (cost >= 1.0)
		{
			return 0.0;
		}
		if (cost <= -1.0)
		{
			return 24.0;
		}
		return 2.0 / 15.0 * Acosd(cost);
	}

	/// <summary>
	/// Sunrise and sunset in hours of UTC. Returns 0 when the sun rises and sets that day, +1 when it
	/// stays above the altitude (rise and set are then the local noon -/+ 12 h) and -1 when it stays
	/// below (both are the local noon).
	/// </summary>
	public static int SunriseSunset(int year, int month, int day, double longitude, double latitude, double altitude, bool upperLimb, out double sunrise, out double sunset)
	{
		double d = DaysSince2000Jan0(year, month, day) + 0.5 - longitude / 360.0;
		double siderealTime = Revolution(Gmst0(d) + 180.0 + longitude);
		SunRightAscensionDeclination(d, out double rightAscension, out double declination, out double distance);

		// Time of the sun's passage through the meridian.
		double southTime = 12.0 - Rev180(siderealTime - rightAscension) / 15.0;
		if (upperLimb)
		{
			altitude -= SunRadius / distance;
		}

		double cost = (Sind(altitude) - Sind(latitude) * Sind(declination)) / (Cosd(latitude) * Cosd(declination));
		int result = 0;
		double halfArc;
		if (cost >= 1.0)
		{
			result = -1;
			halfArc = 0.0;
		}
		else if (cost <= -1.0)
		{
			result = 1;
			halfArc = 12.0;
		}
		else
		{
			halfArc = Acosd(cost) / 15.0;
		}

		sunrise = southTime - halfArc;
		sunset = southTime + halfArc;
		return result;
	}

	private static long DaysSince2000Jan0(int year, int month, int day)
	{
		return 367L * year - 7 * (year + (month + 9) / 12) / 4 + 275 * month / 9 + day - 730530L;
	}

	/// <summary>
	/// Ecliptic longitude of the sun (degrees) and its distance (astronomical units).
	/// </summary>
	private static void SunPosition(double d, out double longitude, out double distance)
	{
		double meanAnomaly = Revolution(356.0470 + 0.9856002585 * d);
		double perihelion = 282.9404 + 4.70935E-5 * d;
		double eccentricity = 0.016709 - 1.151E-9 * d;

		double eccentricAnomaly = meanAnomaly + eccentricity * DegreesPerRadian * Sind(meanAnomaly) * (1.0 + eccentricity * Cosd(meanAnomaly));
		double x = Cosd(eccentricAnomaly) - eccentricity;
		double y = Math.Sqrt(1.0 - eccentricity * eccentricity) * Sind(eccentricAnomaly);
		distance = Math.Sqrt(x * x + y * y);
		longitude = Atan2d(y, x) + perihelion;
		if (longitude >= 360.0)
		{
			longitude -= 360.0;
		}
	}

	private static void SunRightAscensionDeclination(double d, out double rightAscension, out double declination, out double distance)
	{
		SunPosition(d, out double longitude, out distance);
		double x = distance * Cosd(longitude);
		double y = distance * Sind(longitude);
		double obliquity = 23.4393 - 3.563E-7 * d;
		double z = y * Sind(obliquity);
		y *= Cosd(obliquity);
		rightAscension = Atan2d(y, x);
		declination = Atan2d(z, Math.Sqrt(x * x + y * y));
	}

	/// <summary>
	/// Greenwich mean sidereal time at 0h UT, in degrees.
	/// </summary>
	private static double Gmst0(double d)
	{
		return Revolution(180.0 + 356.0470 + 282.9404 + (0.9856002585 + 4.70935E-5) * d);
	}

	private static double Revolution(double x) => x - 360.0 * Math.Floor(x / 360.0);

	private static double Rev180(double x) => x - 360.0 * Math.Floor(x / 360.0 + 0.5);

	private static double Sind(double x) => Math.Sin(x * RadiansPerDegree);

	private static double Cosd(double x) => Math.Cos(x * RadiansPerDegree);

	private static double Acosd(double x) => DegreesPerRadian * Math.Acos(x);

	private static double Atan2d(double y, double x) => DegreesPerRadian * Math.Atan2(y, x);
}
