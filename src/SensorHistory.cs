/*
 * Reads a vehicle's sensor setup and signal history from two databases and splits the signal
 * records into periods of unchanged sensor state, each with its times, positions, zones, distance
 * and speeds. The public fields hold the shared state: GarageNumber and UserName come from the
 * constructors, and ConnectToDataBases fills the two data contexts. GetEngineSensorType and
 * GetSensorHistory throw without those contexts. The records from GetSensorHistory go to
 * GetSensorStates for a single port, or to GetDM2V2SensorStates for a port pair. The lists those
 * two return are summed per state by GetSensorStateDuration or GetDM2V2StateDuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Data;
using Navigator.Brivetia.Library.Calculator;

namespace Navigator.Brivetia.Services.SensorFunctions
{
	/// <summary>
	/// Класс предоставляет функции для работы с историей действия датчиков
	/// </summary>
	public class SensorHistory : ISensorFunctions
	{
		public GlobeDataContext GlobeDB = null;
		public UniversalDataContext UniversalDB = null;
		public string GarageNumber = "";
		public string UserName = "";
		public SensorHistory() 
		{
		}
		public SensorHistory(string userName)
		{
			UserName = userName;
		}
		public SensorHistory(string garageNumber, string userName)
		{
			GarageNumber = garageNumber;
			UserName = userName;
		}
		/// <summary>
		/// Returns false after logging if either context cannot be created; if only the second
		/// fails, GlobeDB stays set and UniversalDB keeps its earlier value, possibly null, so
		/// GetSensorHistory still throws.
		/// </summary>
		public bool ConnectToDataBases(string GlobeDB_ConnectionString, string UniversalDB_ConnectionString)
		{
			bool res = true;
			try
			{
				GlobeDB = new GlobeDataContext(GlobeDB_ConnectionString);
				UniversalDB = new UniversalDataContext(UniversalDB_ConnectionString);
				UniversalDB.CommandTimeout = 1200; // 20 минут
			}
			catch (Exception ex)
			{
				NavigatorLogger.MethodError(ex, "");
				res = false;
			}
			return res;
		}
		/// <summary>
		/// Возвращяет вид датчика по свойствам Port
		/// </summary>
		public EnineSensorType GetEngineSensorType()
		{
			if (GlobeDB == null) throw new Exception("Нет подключения к базе данных Globe!");
			string[] dm2ports = new string[] { "D/INP1", "D/INP2", "D/INP3", "D/INP4" };
			Dictionary<string, string> carProps = new Dictionary<string, string>();
			string strPort;
			string strPort1, strPort2;
			// The garage number is compared ignoring case, and the break at the end of the body
			// means only the first matching car is examined; with no matching car the result is
			// NONE.
			foreach (Car theCar in GlobeDB.Cars.Where(a => string.Compare(a.Car_GarageNumber, GarageNumber, true) == 0))
			{
				foreach (ValueElementProperty item in GlobeDB.ValueElementProperties.Where(v => v.Element_ID == theCar.Element_ID && (v.AppProperty.AppProperty_Code == "PROPCAR.SENSOR.ENGINE.PORT.1"
					|| v.AppProperty.AppProperty_Code == "PROPCAR.SENSOR.ENGINE.PORT.2"
					|| v.AppProperty.AppProperty_Code == "PROPCAR.SENSOR.ENGINE.PORT.3.1"
					|| v.AppProperty.AppProperty_Code == "PROPCAR.SENSOR.ENGINE.PORT.3.2")))
				{
					carProps[item.AppProperty.AppProperty_Code] = item.ValueElementProperty_Value;
				}
				// The checks run in a fixed order, so a car with both PORT.1 and PORT.2 on digital
				// inputs is reported as DM1; a port outside D/INP1–D/INP4, such as an analog one,
				// does not count.
				if (carProps.ContainsKey("PROPCAR.SENSOR.ENGINE.PORT.1"))
				{
					strPort = carProps["PROPCAR.SENSOR.ENGINE.PORT.1"];
					if (dm2ports.Contains(strPort))
					{
						return EnineSensorType.DM1;
					}
				}
				if (carProps.ContainsKey("PROPCAR.SENSOR.ENGINE.PORT.2"))
				{
					strPort = carProps["PROPCAR.SENSOR.ENGINE.PORT.2"];
					if (dm2ports.Contains(strPort))
					{
						return EnineSensorType.DM2;
					}
				}
				// DM2V2 needs both ports of the pair, each on a digital input; one alone falls
				// through to NONE.
				if (carProps.ContainsKey("PROPCAR.SENSOR.ENGINE.PORT.3.1")
					&& carProps.ContainsKey("PROPCAR.SENSOR.ENGINE.PORT.3.2"))
				{
					strPort1 = carProps["PROPCAR.SENSOR.ENGINE.PORT.3.1"];
					strPort2 = carProps["PROPCAR.SENSOR.ENGINE.PORT.3.2"];
					if (dm2ports.Contains(strPort1) && dm2ports.Contains(strPort2))
					{
						return EnineSensorType.DM2V2;
					}
				}
				break; //Первую запись из выборки
			}
			return EnineSensorType.NONE;
		}
		/// <summary>
		/// 	возвращает список событий состояния датчиков за конкретный период
		/// </summary>
		public List<SensorRecord> GetSensorHistory(DateTime From, DateTime To)
		{
			List<SensorRecord> res;

			if (GlobeDB == null || UniversalDB == null)
				throw new Exception("Нет подключения к базам данных Globe и(или) Universal!");
			res = new List<SensorRecord>();

			CarEnvironment theCarEnvironment = new CarEnvironment(GlobeDB, GarageNumber, UserName);
			// Only the first source with the car's serial number is read because of the break
			// below; with no such source an empty list is returned.
			foreach (Source theSource in UniversalDB.Sources.Where(s => s.Source_SerialNumber == theCarEnvironment.SourceNumber))
			{
				// Records are selected by PositionTime, with both bounds inclusive, but ordered by
				// EventTime, which is the order the state methods scan in.
				res = UniversalDB.ViewSignalPeriods
					.Where(vsp => vsp.SourceID == theSource.Source_ID && vsp.PositionTime >= From && vsp.PositionTime <= To)
					.OrderBy(vsp => vsp.EventTime)
					.Select(vsp => new SensorRecord()
					{
						AfterSignal = (uint)vsp.AfterSignal
						,
						BeforeSignal = (uint)vsp.BeforeSignal
						,
						CurrentSignal = (uint)vsp.CurrentSignal
						,
						EventTime = vsp.EventTime.GetValueOrDefault(new DateTime(1900, 1, 1, 0, 0, 0))
						,
						SnapShot_GUID = vsp.SnapShot_GUID
						,
						SnapShot_ID = vsp.SnapShot_ID
						,
						Speed = vsp.Speed
						,
						X = vsp.X
						,
						Y = vsp.Y
					}).ToList<SensorRecord>();
				break;
			}
			return res;
		}
		/// <summary>
		/// Обработка списка событий датчика на выявление типов состояний датчика
		/// </summary>
		public List<SensorTypes> GetSensorStates(List<SensorRecord> Measures, string PortCode)
		{
			List<SensorTypes> res = new List<SensorTypes>();

			CarEnvironment theCarEnvironment = new CarEnvironment(GlobeDB, GarageNumber, UserName);
			CoordinateProcessor CoordProcessor = new CoordinateProcessor();

			SensorFactType SensorFactBegin = null;
			decimal FullWay = 0;
			decimal LastX = Measures.Select(m => m.X).FirstOrDefault();
			decimal LastY = Measures.Select(m => m.Y).FirstOrDefault();
			int MaxSpeed = 0;
			Dictionary<int, int> SpeedsByCount = new Dictionary<int, int>();

			// Scanning starts at index 1 because each period's start time and position are taken
			// from the record before it: the first record, then the last one of the previous state.
			// With fewer than two records the result is empty.
			for (int theRecordIndex = 1; theRecordIndex < Measures.Count(); theRecordIndex++)
			{
				// The period's state comes from the record at the current index, the first record
				// not yet assigned to a period.
				LineGuardZoneValue theLGZoneValue = this.ParseZoneValue(PortCode, Measures[theRecordIndex].BeforeSignal,
									  Measures[theRecordIndex].CurrentSignal,
									  Measures[theRecordIndex].AfterSignal);
				PlainPoint thePoint = CoordProcessor.AngularToPlainGOST(new AngularPoint(Measures[theRecordIndex].X, Measures[theRecordIndex].Y));
				// The begin zones are computed from the current record's point, while the begin
				// time and position ID come from the record before it.
				SensorFactBegin = new SensorFactType()
				{
					Areas = this.WherePoint(theCarEnvironment, thePoint.X, thePoint.Y).ToArray()
					,
					DateTimeFact = Measures[theRecordIndex - 1].EventTime
					,
					PositionID = Measures[theRecordIndex - 1].SnapShot_GUID
				};
				FullWay = 0;
				MaxSpeed = 0;
				SpeedsByCount.Clear();
				SensorTypes addedState = new SensorTypes();
				addedState.FactBegin = SensorFactBegin;
				addedState.FactValue = theLGZoneValue.CurrentValue;

				// The first test parses the same record again, so the first pass counts that
				// record and the speed dictionary is not empty when the average is taken.
				while (theLGZoneValue.CurrentState == this.ParseZoneValue(PortCode, Measures[theRecordIndex].BeforeSignal,
									  Measures[theRecordIndex].CurrentSignal,
									  Measures[theRecordIndex].AfterSignal).CurrentState)
				{
					int currentCount = 0;
					// SpeedsByCount is a histogram of speed to number of records, used later for
					// the average.
					if (SpeedsByCount.ContainsKey(Measures[theRecordIndex].Speed))
					{
						currentCount = SpeedsByCount[Measures[theRecordIndex].Speed];
					}
					SpeedsByCount[Measures[theRecordIndex].Speed] = currentCount + 1;
					MaxSpeed = MaxSpeed < Measures[theRecordIndex].Speed ? Measures[theRecordIndex].Speed : MaxSpeed;
					// LastX and LastY are not reset between periods. Each period's first segment
					// therefore starts at the previous period's last point, and the very first
					// segment starts at the first record, where the first period begins.
					FullWay = decimal.Add(FullWay, NavigatorUtilities.SegmentLength(LastX, LastY, Measures[theRecordIndex].X, Measures[theRecordIndex].Y));
					LastX = Measures[theRecordIndex].X;
					LastY = Measures[theRecordIndex].Y;
					// On the last record the scan stops without moving past the end, leaving the
					// index on a record of the same state.
					if (theRecordIndex >= Measures.Count() - 1)
						break;
					theRecordIndex++;
				}
				// The scan stopped either on the first record of the next state or, with the state
				// unchanged, on the last record, where the period is still open.
				bool theStateChanged = theLGZoneValue.CurrentState != this.ParseZoneValue(PortCode, Measures[theRecordIndex].BeforeSignal,
									  Measures[theRecordIndex].CurrentSignal,
									  Measures[theRecordIndex].AfterSignal).CurrentState;
				// decimal.Round rounds midpoints to even, so an average of 23.125 becomes 23.12.
				addedState.AverageSpeed = decimal.Round(this.CalculateAverageSpeed(SpeedsByCount), 2);
				addedState.FullWay = decimal.Round(FullWay, 3);
				//переводим в км/час добавляя значение типа decimal без округления
				addedState.MaxSpeed = decimal.Multiply(new decimal(MaxSpeed), 1.85M);
				// The end zones are those of the end position, not of the begin point.
				PlainPoint theEndPoint = CoordProcessor.AngularToPlainGOST(new AngularPoint(Measures[theRecordIndex - 1].X, Measures[theRecordIndex - 1].Y));
				// Example with states A A B B at indices 0–3: the A period begins at record 0's
				// time, the scan stops on record 2, and it ends at record 1. The B period begins
				// at record 1's time, stops on record 3 with the state unchanged, and gets end
				// position record 2 and end time DateTime.MinValue.
				addedState.FactEnd = new SensorFactType()
				{
					Areas = this.WherePoint(theCarEnvironment, theEndPoint.X, theEndPoint.Y).ToArray()
					,
					DateTimeFact = theStateChanged ? Measures[theRecordIndex - 1].EventTime : DateTime.MinValue
					,
					PositionID = Measures[theRecordIndex - 1].SnapShot_GUID
				};
				// In the same example the A period lasts from record 0 to record 2 and the B
				// period from record 1 to record 3, so consecutive periods overlap by one record
				// interval.
				addedState.FactDuration = NavigatorUtilities.DateTimeDistanceModule(SensorFactBegin.DateTimeFact, Measures[theRecordIndex].EventTime);
				res.Add(addedState);
				// The next period starts on the record of the new state, so that record is not
				// skipped.
				if (theStateChanged) theRecordIndex--;
			} //foreach
			return res;
		}
		/// <summary>
		/// 	Обрабатывает список состояний, и возвращает продолжительность указанного состояния
		/// </summary>
		public int GetSensorStateDuration(List<SensorTypes> GetSensorStates, LineGuardZoneState State)
		{
			int res;
			res = 0;
			// Sums FactDuration of every period whose StateType equals State; an empty list or no
			// match gives 0.
			foreach (SensorTypes item in GetSensorStates.Where(i => i.StateType == State))
			{
				res = res + item.FactDuration;
			}
			return res;
		}
		/// <summary>
		/// Возвращяет код порта ДМ по значению его свойства
		/// </summary>
		public string GetSensorPort(string PropCode)
		{
			string res;

			res = string.Empty;
			CarEnvironment theCarEnvironment = new CarEnvironment(GlobeDB, GarageNumber, UserName);
			if (theCarEnvironment != null)
				res = theCarEnvironment.theProperties.Where(p => p.Key == PropCode).FirstOrDefault().Value;
			return res;
		}
		/// <summary>
		/// Ф-я обработки ДМ2_v2
		/// </summary>
		public List<DM2V2ItemType> GetDM2V2SensorStates(List<SensorRecord> Measures, string PortCode1, string PortCode2)
		{
			CoordinateProcessor CoordProcessor = new CoordinateProcessor();
			List<DM2V2ItemType> res = new List<DM2V2ItemType>();
			CarEnvironment theCarEnvironment = new CarEnvironment(GlobeDB, GarageNumber, UserName);

			//Формируем "псевдосигнал" через PortCode1 и PortCode2.
			LineGuardZoneValue theLGZoneValue1, theLGZoneValue2;
			// Each input record's SensorsCurrentSignal is overwritten, so the caller's list is
			// changed.
			foreach (SensorRecord item in Measures)
			{
				theLGZoneValue1 = this.ParseZoneValue(PortCode1, item.BeforeSignal, item.CurrentSignal, item.AfterSignal);
				theLGZoneValue2 = this.ParseZoneValue(PortCode2, item.BeforeSignal, item.CurrentSignal, item.AfterSignal);
				// The first port's value is weighted by 4. For example, values 2 and 1 give 9, and
				// values 0 and 1 give 1.
				item.SensorsCurrentSignal = (theLGZoneValue1.CurrentValue * 4) + theLGZoneValue2.CurrentValue;
			}

			SensorFactType SensorFactBegin = null;
			decimal FullWay = 0;
			decimal LastX = Measures.Select(m => m.X).FirstOrDefault();
			decimal LastY = Measures.Select(m => m.Y).FirstOrDefault();
			int MaxSpeed = 0;
			Dictionary<int, int> SpeedsByCount = new Dictionary<int, int>();

			for (int theRecordIndex = 1; theRecordIndex < Measures.Count(); theRecordIndex++)
			{
				// Periods here are cut by the combined value alone, so a change on either port
				// starts a new period.
				uint stateCurrentSignal = Measures[theRecordIndex].SensorsCurrentSignal;
				PlainPoint thePoint = CoordProcessor.AngularToPlainGOST(new AngularPoint(Measures[theRecordIndex].X, Measures[theRecordIndex].Y));
				SensorFactBegin = new SensorFactType()
				{
					Areas = this.WherePoint(theCarEnvironment, thePoint.X, thePoint.Y).ToArray()
					,
					DateTimeFact = Measures[theRecordIndex - 1].EventTime
					,
					PositionID = Measures[theRecordIndex - 1].SnapShot_GUID
				};
				FullWay = 0;
				MaxSpeed = 0;
				SpeedsByCount.Clear();
				DM2V2ItemType addedState = new DM2V2ItemType();
				addedState.FactBegin = SensorFactBegin;
				addedState.FactValue = stateCurrentSignal;
				// The first test compares the field with itself, so every period counts at least
				// its first record, as in GetSensorStates.
				for (; stateCurrentSignal == Measures[theRecordIndex].SensorsCurrentSignal;)
				{
					int currentCount = 0;
					if (SpeedsByCount.ContainsKey(Measures[theRecordIndex].Speed))
					{
						currentCount = SpeedsByCount[Measures[theRecordIndex].Speed];
					}
					SpeedsByCount[Measures[theRecordIndex].Speed] = currentCount + 1;
					MaxSpeed = MaxSpeed < Measures[theRecordIndex].Speed ? Measures[theRecordIndex].Speed : MaxSpeed;
					FullWay = decimal.Add(FullWay, NavigatorUtilities.SegmentLength(LastX, LastY, Measures[theRecordIndex].X, Measures[theRecordIndex].Y));
					LastX = Measures[theRecordIndex].X;
					LastY = Measures[theRecordIndex].Y;
					if (theRecordIndex >= Measures.Count() - 1)
						break;
					theRecordIndex++;
				}

				bool theStateChanged = stateCurrentSignal != Measures[theRecordIndex].SensorsCurrentSignal;
				addedState.AverageSpeed = decimal.Round(this.CalculateAverageSpeed(SpeedsByCount), 2);
				addedState.FullWay = decimal.Round(FullWay, 3);
				//переводим в км/час добавляя значение типа decimal без округления
				addedState.MaxSpeed = decimal.Multiply(new decimal(MaxSpeed), 1.85M);
				PlainPoint theEndPoint = CoordProcessor.AngularToPlainGOST(new AngularPoint(Measures[theRecordIndex - 1].X, Measures[theRecordIndex - 1].Y));
				addedState.FactEnd = new SensorFactType()
				{
					Areas = this.WherePoint(theCarEnvironment, theEndPoint.X, theEndPoint.Y).ToArray()
					,
					DateTimeFact = theStateChanged ? Measures[theRecordIndex - 1].EventTime : DateTime.MinValue
					,
					PositionID = Measures[theRecordIndex - 1].SnapShot_GUID
				};
				// As in GetSensorStates, the duration is measured to the record the scan stopped
				// on, and the next period starts on that record when the state changed there.
				addedState.FactDuration = NavigatorUtilities.DateTimeDistanceModule(SensorFactBegin.DateTimeFact, Measures[theRecordIndex].EventTime);
				res.Add(addedState);
				if (theStateChanged) theRecordIndex--;
			} //foreach
			return res;
		}

		/// <summary>
		/// Sums FactDuration of every item whose StateType equals State; an empty list or no match
		/// gives 0.
		/// </summary>
		public int GetDM2V2StateDuration(List<DM2V2ItemType> GetSensorStates, DM2V2State State)
		{
			int res;
			res = 0;
			foreach (DM2V2ItemType item in GetSensorStates.Where(i => i.StateType == State))
			{
				res = res + item.FactDuration;
			}
			return res;
		}

		/// <summary>
		/// Index 0 holds the PROPCAR.SENSOR.ENGINE.PORT.3.1 port and index 1 the 3.2 port. The
		/// first matches the PortCode1 parameter of GetDM2V2SensorStates, whose value is weighted
		/// by 4.
		/// </summary>
		public string[] GetDM2V2Ports()
		{
			string[] res = new string[] { "", "" };
			CarEnvironment theCarEnvironment = new CarEnvironment(GlobeDB, GarageNumber, UserName);
			if (theCarEnvironment != null)
			{
				res[0] = theCarEnvironment.theProperties.FirstOrDefault(p => p.Key == "PROPCAR.SENSOR.ENGINE.PORT.3.1").Value;
				res[1] = theCarEnvironment.theProperties.FirstOrDefault(p => p.Key == "PROPCAR.SENSOR.ENGINE.PORT.3.2").Value;
			}
			return res;
		}
		/// <summary>
		/// Проаназирует код порта и его стейт и возвращает состояние датчика
		/// </summary>
		private LineGuardZoneValue ParseZoneValue(string PortCode, uint Before, uint Current, uint After)
		{
			// A port code not listed below, including null, matches no case and passes a mask and
			// shift of 0.
			uint Maska = 0;
			int ShiftCount = 0;
			switch (PortCode)
			{
				// Each port takes a two-bit field: the mask is 3 shifted left by ShiftCount, so
				// D/INP2 uses bits 2–3 (12) and A/INP2 bits 10–11 (3072).
				case "D/INP1":
					Maska = 3;
					ShiftCount = 0;
					break;
				case "D/INP2":
					Maska = 12;
					ShiftCount = 2;
					break;
				case "D/INP3":
					Maska = 48;
					ShiftCount = 4;
					break;
				case "D/INP4":
					Maska = 192;
					ShiftCount = 6;
					break;
				case "A/INP1":
					Maska = 768;
					ShiftCount = 8;
					break;
				case "A/INP2":
					Maska = 3072;
					ShiftCount = 10;
					break;
			} //switch
			return new LineGuardZoneValue(Maska, ShiftCount, Before, Current, After);
		}

		/// <summary>
		/// Converts the plain coordinates into a NavigatorPoint and returns the car environment's
		/// areas for it.
		/// </summary>
		private AreaNameType[] WherePoint(CarEnvironment theCarEnvironment, decimal pos_X, decimal pos_Y)
		{
			return theCarEnvironment.GetPointAreas(new NavigatorPoint(pos_X, pos_Y));
		}

		/// <summary>
		/// Computes a weighted mean of the speed histogram: for {10:2, 20:1} the sum is 40 over 3
		/// records, 13.33… times 1.85 is 24.666…, which callers round to 24.67. An empty dictionary
		/// makes decimal.Divide throw DivideByZeroException.
		/// </summary>
		private decimal CalculateAverageSpeed(Dictionary<int, int> Speeds)
		{
			decimal theSpeedSum = 0;
			decimal theRecordCount = 0;
			decimal res = 0;
			foreach (KeyValuePair<int, int> item in Speeds)
			{
				// The key is cast to long before multiplying so that speed times count is not
				// computed in int arithmetic.
				theSpeedSum = theSpeedSum + (long)item.Key * item.Value;
				theRecordCount = theRecordCount + item.Value;

			}
			//переводим в км/час добавляя значение типа decimal без округления
			res = decimal.Multiply(decimal.Divide(theSpeedSum, theRecordCount), 1.85M);
			return res;
		}
	} //class
} // namespace
