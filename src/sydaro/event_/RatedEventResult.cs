/*
 * Event result that also carries a rating. The parameterless constructor starts it as UNRATED, and
 * the other constructor takes both the result type and the rating, which can be replaced later.
 */
namespace sydaro.event_
{
	public class RatedEventResult : EventResult
	{
		public RatedEventResult() : base()
		{
			m_Rating = sydaro.event_.Rating.Rating.UNRATED;
		}

		public RatedEventResult(sydaro.event_.EventResultType.EventResultType resultType, sydaro.event_.Rating.Rating rating) : base(resultType)
		{
			m_Rating = rating;
		}

		#region Accessors

		public sydaro.event_.Rating.Rating GetRating()
		{
			return m_Rating;
		}

		public void SetRating(sydaro.event_.Rating.Rating rating)
		{
			m_Rating = rating;
		}

		#endregion

		#region Members

		private sydaro.event_.Rating.Rating m_Rating;

		#endregion

	}
}
