# plot
# done
VAR exit = "done"
VAR first_opponent = "boss"
boss: Значит, хочешь держать этот угол?
player: Таков план.
boss: Сначала выкопай подвал. Потом продавай.
-> END
