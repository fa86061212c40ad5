/*
 * Moves a cloud sprite right at its own speed, fades it in on Start, destroys it once its local x
 * passes 8, and tells its generator to drop it from the list when it is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class Cloud : MonoBehaviour
{
    public float moveSpeed;
    public float appearSpeed;

    public SpriteRenderer s;
    CloudsGenerator generator;
    
    
    /// <summary>
    /// This must be called before the first frame, because Start reads appearSpeed and OnDisable
    /// uses generator.
    /// </summary>
    public void Setup(CloudsGenerator generator, Vector3 startPos, float moveSpeed, float appearSpeed)
    {
        transform.position = startPos; 
        this.moveSpeed = moveSpeed;
        this.appearSpeed = appearSpeed;
        this.generator = generator;
    }

    void Start () {
        SpriteHelpers.Appear(s, appearSpeed);
    }
	
	// Update is called once per frame
	void Update () {
        transform.Translate(Vector3.right * Time.deltaTime * moveSpeed);
        if (transform.localPosition.x > 8f)
        {
            Destroy(gameObject);
        }
	}

    void OnDisable()
    {
        generator.RemoveFromList(this);
    }
}
