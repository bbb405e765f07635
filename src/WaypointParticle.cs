/*
 * Moves tmParticle around a closed loop of waypoints at constant speed: Start caches each leg's
 * length, including the last-to-first leg, and Update lerps along the current leg, wrapping to the
 * first point after the last.
 */
using UnityEngine;

public class WaypointParticle : MonoBehaviour {
    
    public Transform tmParticle;
    public Transform[] waypoints;
    public float speed;

	private float[]			distance;
	private int				current = 0;
	private int				next	=1;
    private float			t		= 0;
    
    void Start () 
    {
        distance = new float[waypoints.Length];
			
		//Calcular la distancia entre los puntos.
        for(int i =0; i < distance.Length-1; i++)
        {
            distance[i] = (waypoints[i+1].position - waypoints[i].position).magnitude;
        }
			
		//Calcular la distancia del ultimo al primero.
		distance[distance.Length-1] = (waypoints[0].position - waypoints[waypoints.Length-1].position).magnitude;
    }

    void Update () 
    {
        float Pdt = Time.deltaTime;
			
		t = t+(Pdt*speed);
        // Fraction of the current leg covered; for example, t of 3 on a 6-unit leg gives 0.5.
        float z = t/distance[current];

		Vector3 posicion = Vector3.Lerp(waypoints[current].position ,waypoints[next].position,z);
			
		tmParticle.position = posicion;

		if(z >= 1)
        {
			current = next;
			next =(next+1)%waypoints.Length;
			// Any distance travelled past the end of the leg is discarded.
			t = 0;
		}
	}
}
