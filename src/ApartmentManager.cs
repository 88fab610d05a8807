/*
 * Swaps an apartment scene between two states. activateFirst shows the first object list, hides
 * the second and starts the animation of each book in the first book list; activateSecond does the
 * reverse with the second lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class ApartmentManager : MonoBehaviour {
    public List<GameObject> m_first_time = new List<GameObject>();
    public List<GameObject> m_second_time = new List<GameObject>();

    public List<Book> m_first_time_books = new List<Book>();
    public List<Book> m_second_time_books = new List<Book>();

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void activateFirst() {
        // Objects are toggled before any book starts, and null entries in either object list are
        // skipped.
        foreach(GameObject obj in m_first_time) {
            if (obj != null) {
                obj.SetActive(true);
            }
        }
        foreach (GameObject obj in m_second_time) {
            if (obj != null) {
                obj.SetActive(false);
            }
        }

        foreach(Book book in m_first_time_books) {
            book.startAnimation();
        }
    }

    public void activateSecond() {
        foreach (GameObject obj in m_first_time) {
            if (obj != null) {
                obj.SetActive(false);
            }
        }
        foreach (GameObject obj in m_second_time) {
            if (obj != null) {
                obj.SetActive(true);
            }
        }

        foreach (Book book in m_second_time_books) {
            book.startAnimation();
        }
    }
}
