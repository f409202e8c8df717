using UnityEngine;

public class TimerControl : MonoBehaviour
{
    public DigitCounter digit10;	// second digit tenth ( 50 )
	public DigitCounter digit1;		// second digit unit  ( 05 )   
    
    public int second;				// total second      

	public void SetSeconds(int number) 
	{
		second = number;

		// Two digits: for example, 47 shows 4 and 7. Values of 100 or more give a tens value above
		// 9.
		int number10 = second / 10;
		int number1 = second % 10;

		digit10.SetNumber(number10);
		digit1.SetNumber(number1);
	}


}
