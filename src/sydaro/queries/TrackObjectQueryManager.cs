/*
 * Tracks queries between pairs of actors, grouping the query for each direction (actor1 to actor2
 * and back) into one pair with two slots. GetQuery returns the existing query for an ordered actor
 * pair or creates one. A new query goes beside its reverse query when that exists, otherwise into
 * a new pair. OnUpdate updates every live query each frame, and both OnUpdate and FindQuery drop
 * pairs whose slots are both null. Both of these passes gather surviving pairs in the shared
 * static tempList and clear it before returning.
 */
using System;
using System.Collections.Generic;
using cynovik;
using cynovik.componentsold;
using cynovik.componentsold.transforms;

namespace sydaro
{
	namespace queries
	{

		public class TrackObjectQueryManager {
	public class TrackObjectQueryPair {
		public TrackObjectQuery first;
				public TrackObjectQuery second;
				public TrackObjectQueryPair(TrackObjectQuery first_, TrackObjectQuery second_) {
					first = first_;
					second = second_;
				}
	}
	/// <summary>
	/// Static, so every manager instance shares this scratch list; each pass fills it with
	/// surviving pairs and clears it before returning.
	/// </summary>
	static List<TrackObjectQueryPair> tempList = new List<TrackObjectQueryPair>();
			private List<TrackObjectQueryPair> m_TrackObjectQueries = new List<TrackObjectQueryPair>();

			public TrackObjectQueryManager() {
			}

			public void OnUpdate() {
				bool changed = false;
				foreach (TrackObjectQueryPair it in m_TrackObjectQueries) {
					TrackObjectQuery track1 = it.first;
					TrackObjectQuery track2 = it.second;
					// A pair with both slots null is dead: it is left out of tempList and flags a
					// rebuild.
					if (track1 == null && track2 == null) {
						changed = true;
					}
					else {
						if (track1 != null) {
							track1.OnUpdate();
						}
						if (track2 != null) {
							track2.OnUpdate();
						}
						tempList.Add(it);
					}
				}
				// The list is rebuilt from tempList only when a dead pair was seen, so frames
				// without dead pairs copy nothing.
				if (changed) {
					m_TrackObjectQueries.Clear();
					m_TrackObjectQueries.AddRange(tempList);
				}
				tempList.Clear();
			}
			public TrackObjectQuery GetQuery(Actor actor1, Actor actor2) {
				TrackObjectQuery queryOut = null;
				FindQuery(ref queryOut, actor1, actor2);
				if (queryOut != null) {
					return queryOut;
				}
				TrackObjectQuery query = new TrackObjectQuery(actor1, actor2);
				TrackObjectQueryPair pair;
				TrackObjectQuery other2 = null;
				// Looks for the opposite direction, actor2 to actor1, so that both directions can
				// share one pair.
				TrackObjectQueryPair other = FindQuery(ref other2, actor2, actor1);
				if (other2 != null) {
					TrackObjectQuery first = other.first;
					Actor otherActor1 = first.GetQueriedObject1().GetActor();
					// The reverse query is compared by its first queried actor to work out which
					// slot it sits in; the new query takes the other slot.
					if (otherActor1 == actor2) {
						// Flip objects for output callbacks
						pair = new TrackObjectQueryPair(other.first, query);
					}
					else {
						pair = new TrackObjectQueryPair(query, other.second);
					}
					// Replacing the old pair at the same index keeps the order of the list
					// unchanged.
					int index = m_TrackObjectQueries.IndexOf(other);
					m_TrackObjectQueries.Remove(other);
					m_TrackObjectQueries.Insert(index, pair);
				}
				else {
					pair = new TrackObjectQueryPair(query, null);
					m_TrackObjectQueries.Add(pair);
				}
				return query;
			}

			/// <summary>
			/// Returns the pair holding the query from actor1 to actor2 and writes that query to
			/// queryOut, or returns null with queryOut set to null. Dead pairs met along the way
			/// are pruned.
			/// </summary>
			TrackObjectQueryPair FindQuery(ref TrackObjectQuery queryOut, Actor actor1, Actor actor2) {
				bool changed = false;
				foreach (TrackObjectQueryPair it in m_TrackObjectQueries) {
					TrackObjectQuery query1 = it.first;
					TrackObjectQuery query2 = it.second;
					if (query1 == null && query2 == null) {
						changed = true;
					}
					else {
						if (query1 != null) {
							Actor actorA = query1.GetQueriedObject1().GetActor();
							Actor actorB = query1.GetQueriedObject2().GetActor();
							if (actorA == actor1 && actorB == actor2) {
								queryOut = query1;
								if (changed) {
									// On an early return tempList holds only the pairs seen so
									// far, so RemoveAll prunes dead pairs in place instead of
									// copying tempList over the list.
									m_TrackObjectQueries.RemoveAll(p => p.first == null && p.second == null);
								}
								tempList.Clear();
								return it;
							}
						}
						if (query2 != null) {
							Actor actorA = query2.GetQueriedObject1().GetActor();
							Actor actorB = query2.GetQueriedObject2().GetActor();
							if (actorA == actor1 && actorB == actor2) {
								queryOut = query2;
								if (changed) {
									m_TrackObjectQueries.RemoveAll(p => p.first == null && p.second == null);
								}
								tempList.Clear();
								return it;
							}
						}
						tempList.Add(it);
					}

				}
				if (changed) {
					m_TrackObjectQueries.Clear();
					m_TrackObjectQueries.AddRange(tempList);
				}
				tempList.Clear();
				queryOut = null;
				return null;
			}

		}
	}
}
