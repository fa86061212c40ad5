# plot
# done
VAR exit = "done"
VAR first_opponent = "boss"
boss: So you want to run this corner?
player: That's the plan.
boss: Dig out the basement first. Then sell.
-> END
